using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The program's start once the scene is loaded: reads the configuration, creates the coordinate
/// system, the world, the camera, the 3D display and the data with their map objects, lets the
/// application build its menu (InitApp), sets up the menu, creates and sets up the modules named in
/// config.json, gives them the language, then runs StartApp. A released tap goes to the menu manager.
/// </summary>
public abstract class BaseApplication : MonoBehaviour
{
    #region Variable
    private static BaseApplication mInstance;
    private List<IModule> mModules = new List<IModule>();
    private bool mStarted = false;
    #endregion

    #region Properties
    public Canvas MainCanvas { get; protected set; }
    public MenuManager MenuMgr { get; protected set; }
    public CameraManager CameraMgr { get; private set; }
    public Display3D Disp3D { get; private set; }
    public WorldManager WorldMng { get; private set; }
    public ICoordinatesSystem CoordSystem { get; private set; }
    #endregion

    #region publicFunction
    public static BaseApplication GetInstance()
    {
        return mInstance;
    }

    /// <summary>
    /// False, with a default value, when the application has no module of that type.
    /// </summary>
    public static bool GetModule<T>(out T pModule)
    {
        if (mInstance != null)
        {
            foreach (IModule lModule in mInstance.mModules)
            {
                if (lModule is T && (lModule as UnityEngine.Object) != null)
                {
                    pModule = (T)lModule;
                    return true;
                }
            }
        }
        pModule = default(T);
        return false;
    }

    /// <summary>
    /// Sets the language and gives it to the menu manager and the modules.
    /// </summary>
    public void ChangeLanguage(string pLanguage)
    {
        LanguageManager.CurrentLanguage = pLanguage;
        UpdateLanguage();
    }
    #endregion

    #region protectedFunction
    protected abstract void InitApp();
    protected abstract IEnumerator StartApp();
    #endregion

    #region unityFunction
    private void Awake()
    {
        mInstance = this;
    }

    private IEnumerator Start()
    {
        CoordSystem = new FlatCoordinatesSystem();
        WorldMng = new WorldManager();

        GameObject lCamera = new GameObject("Camera");
        lCamera.tag = "MainCamera";
        lCamera.AddComponent<Camera>();
        CameraMgr = lCamera.AddComponent<CameraManager>();

        Disp3D = new Display3D();

        List<DataNode> lNodes = DataManager.GetInstance().GetAllNodes();
        foreach (DataNode lNode in lNodes)
        {
            MapObject.Create(lNode);
        }

        InitApp();
        Style.ApplyDefault();

        // The menu is laid out (its header moves it) before the modules place their objects in it.
        MenuMgr.Setup();
        yield return StartCoroutine(CreateModules(lNodes));

        UpdateLanguage();

        yield return StartCoroutine(StartApp());
        mStarted = true;
    }

    /// <summary>
    /// Each module of config.json on its own object under the menu manager's (left at the world's
    /// origin, where a module's 3D objects expect it), set up as soon as it is made, so that it is
    /// ready before its first Update; GetModule finds it once it is set up.
    /// </summary>
    private IEnumerator CreateModules(List<DataNode> pNodes)
    {
        List<string> lNames = Utils.CreateListFromJSONTable(ConfigurationManager.GetValue("modules"));
        foreach (string lName in lNames)
        {
            Type lType = Type.GetType(lName);
            if (lType == null || !typeof(IModule).IsAssignableFrom(lType) || !typeof(Component).IsAssignableFrom(lType))
            {
                Debug.LogError("Unknown module : " + lName);
                continue;
            }
            GameObject lObject = new GameObject(lName);
            lObject.transform.SetParent(MenuMgr.transform);
            IModule lModule = (IModule)lObject.AddComponent(lType);
            yield return StartCoroutine(lModule.Setup(pNodes));
            mModules.Add(lModule);
        }
    }

    private void UpdateLanguage()
    {
        MenuMgr.UpdateLanguage();
        foreach (IModule lModule in mModules)
        {
            lModule.UpdateLanguage();
        }
    }

    private void Update()
    {
        if (mStarted && Input.GetMouseButtonUp(0))
        {
            MenuMgr.OnTouchClick(Input.mousePosition);
        }
    }
    #endregion
}
