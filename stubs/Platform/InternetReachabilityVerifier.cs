// Stand-in for the internet reachability verifier, answering "reachable": callers only sync saves, find team moves and open team and daily-challenge screens when the net is verified, and those calls reach the local Parse stand-in, whose answers (local store, or the server-unavailable error) the callers handle.
using UnityEngine;

public class InternetReachabilityVerifier
{
    public enum Status
    {
        PendingVerification,
        NetVerified
    }

    private static InternetReachabilityVerifier s_instance;

    public static InternetReachabilityVerifier Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new InternetReachabilityVerifier();
                Debug.Log("[InternetReachabilityVerifier] status " + s_instance.status);
            }
            return s_instance;
        }
    }

    /// <summary>The device has a working connection, so the check settles as verified at once.</summary>
    public Status status
    {
        get { return Status.NetVerified; }
    }
}
