/*
 * Unity component that builds and owns the persistence store and request queue used by the
 * Spitfire method classes, and advances the queue each frame. In Awake the first instance keeps
 * itself across scene loads, picks a base URL from the server field and configures the queue,
 * while any later copy destroys itself. Start then initializes the user, common and commerce
 * classes, restores a stored user's id, and listens for RequestLogin so that a login sets the user
 * id and session, queues persisted requests and runs the login setup of Common and
 * CommerceMethods.
 */
using TorroVel;
using Spitfire;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class SpitfireGameObject : MonoBehaviour
{
    public string applicationName;
    public Server server;
    public string applicationKey;
    
    private static byte[] sharedKey = Encryption.StringToByteArray("0000000000000000000000000000000000000000000000000000000000000000");

    private void Start()
    {
        UserMethods.Init();
        Common.Init();
        CommerceMethods.Init();
        QueueExecutor.ListenToRequests(OnLogin, typeof (RequestLogin));
        
        // A stored "player" user may not exist yet when this runs.
        User user = Persistence.Get<User>( "player" );
        // Without a stored user the queue's UserId is left unchanged until OnLogin sets it.
        if (user != null)
            QueueExecutor.UserId = user.userId;
        QueueExecutor.DeviceModel = SystemInfo.deviceModel;
        QueueExecutor.OSVersion = SystemInfo.operatingSystem;
    }

    public string GetUserId()
    {
        return QueueExecutor.UserId.ToString();
    }

    private void OnLogin(System.Type request, Response response)
    {
        // The cast relies on RequestLogin responses being SessionUser objects.
        SessionUser sessionUser = (SessionUser)response;
        QueueExecutor.UserId = sessionUser.userId;
        QueueExecutor.Session = sessionUser.session;
        // The user id and session are set before the persisted requests and the login setup
        // requests are queued.
        QueueExecutor.QueuePersistedRequests();
        Spitfire.Common.InitOnLogin();
        Spitfire.CommerceMethods.InitOnLogin();
    }

    void Update()
    {
        // The request queue is advanced once per frame from Unity's Update loop.
        QueueExecutor.Update();
    }
    

    public enum Server
    {
        Production,
        Beta,
        Staging
    }

    private static SpitfireGameObject _instance;

    public static SpitfireGameObject Instance
    {
        get
        {
            if (_instance == null)
            {
                lock (syncRoot)
                {
                    if (_instance == null)
                    {
                        // When Instance is read before Awake has run, the scene is searched for
                        // the component.
                        _instance = FindObjectOfType<SpitfireGameObject>();
                        DontDestroyOnLoad(_instance.gameObject);
                    }
                }
            }
            return _instance;
        }
    }

    public QueueExecutor QueueExecutor { get; private set; }
    public IPersistence Persistence { get; private set; }

    private static readonly object syncRoot = new object();

    void Awake()
    {
        DebugLog.Log("Spitfire initiating...");
        if (_instance == null)
        {
            _instance = this;
            DontDestroyOnLoad(this);

            string baseUrl;
            switch (server)
            {
                case Server.Beta:
                    baseUrl = "https://beta.backend.example/api/";
                    break;
                case Server.Staging:
                    baseUrl = "https://staging.backend.example/api/";
                    break;
                default:
                    baseUrl = "https://backend.example/api/";
                    break;
            }
		    Persistence = new FilePersistence(DataPathResolver.persistentDataPath + "/spitfire/", sharedKey);
            QueueExecutor = new QueueExecutor(baseUrl, applicationKey, Persistence, new UnityHttpExecutor(), sharedKey);
            QueueExecutor.Version = SpitfireUtils.GetVersion();
            QueueExecutor.Locale = SpitfireUtils.GetPhoneLocale();
            // Only Platform differs between the two branches; the user agent string is built the
            // same way in both.
            if ( BuildConfig.Instance.GetAndroidAppStore() == BuildConfig.AndroidAppStore.GooglePlay )
            {
                QueueExecutor.Platform = "android";
                QueueExecutor.UserAgent = "Android/" + applicationName + "/" + QueueExecutor.Version;
            }
            else
            {
                QueueExecutor.Platform = "amazon";
                QueueExecutor.UserAgent = "Android/" + applicationName + "/" + QueueExecutor.Version;
            }
        }
        else if (this != _instance)
        {
            DebugLog.LogWarning("Spitfire: There can be only one Spitfire! Destroying copy!");
            Destroy(gameObject);
        }
    }
}
