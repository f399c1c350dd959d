/*
 * Asset holding a list of languages and named export groups, each group listing entries to export.
 */
using UnityEngine;

public class LocalisationExportSettings : ScriptableObject 
{
    [System.Serializable]
    public class ExportSetting
    {
        [SerializeField]
        public string m_exportName;

        [SerializeField]
        public string[] m_toExport;
    }

    [SerializeField]
    public string[] m_languages;

    [SerializeField]
    public ExportSetting[] m_exportSettings;
}
