// Stand-in for the Helpshift support SDK: breadcrumbs are kept for the support report and written to the log.
using System.Collections.Generic;
using UnityEngine;

public class HelpshiftManager
{
    private const int s_maxBreadcrumbs = 100;
    private static HelpshiftManager s_instance;

    /// <summary>The latest breadcrumbs (at most 100), oldest first.</summary>
    public readonly List<string> Breadcrumbs = new List<string>();

    public static HelpshiftManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new HelpshiftManager();
            }
            return s_instance;
        }
    }

    public void LayBreadcrumb(string breadcrumb)
    {
        Breadcrumbs.Add(breadcrumb);
        if (Breadcrumbs.Count > s_maxBreadcrumbs)
        {
            Breadcrumbs.RemoveAt(0);
        }
        Debug.Log("[Helpshift] breadcrumb: " + breadcrumb);
    }
}
