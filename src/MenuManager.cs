/*
 * Handles taps and clicks on a map view and sends the app home after a period with no input.
 * Update calls CheckTimeOut every frame. OnTouchClick casts a ray from the screen point and
 * collects PritetroSelectable hits. It then runs their click callbacks, or picks one map object
 * and navigates to its Url through the application's MenuMgr. The pick is a clickable Point first,
 * otherwise the track nearest the terrain hit. When nothing fits, ZoneSelection navigates to the
 * zone nearest the terrain hit. Subclasses supply Setup, NavigateTo(string) and UpdateLanguage,
 * and CurrentUrl has a protected setter that the timeout check reads.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public abstract class MenuManager : MonoBehaviour
{
    #region Variable

    public Transform Trash { get; protected set; }
    /// <summary>
    /// Starting at float.MaxValue makes Time.time minus this value negative, so no timeout can fire
    /// before the first touch or mouse press.
    /// </summary>
    protected float mLastInteractionTime = float.MaxValue;
    #endregion

    #region publicFunction


    public string CurrentUrl { get; protected set; }
    #endregion

    #region protectedFunction

    protected virtual void ZoneSelection(Ray pRay)
    {

        Vector3 point = Vector3.zero;
        GameObject go;
        
        if (BaseApplication.GetInstance().WorldMng.RaycastOnTerrain(pRay, out point, out go))
        {
            ZoneModule ZoneMod;
            if (BaseApplication.GetModule(out ZoneMod) && go != null)
            {
                // Only the first returned node is used, so an empty result leaves navigation
                // unchanged.
                DataNode[] nodes = ZoneMod.GetHorizontallyNearestZoneFromWorldPoint(point, go.name, 0f, false);
                if (nodes.Length > 0)
                {
                    // Navigation goes through the application's MenuMgr rather than through this
                    // instance directly.
                    BaseApplication.GetInstance().MenuMgr.NavigateTo(nodes[0].Url);
                }
            }
           
        }
    }


    protected virtual void CheckTimeOut()
    {
        if (Input.touchCount > 0 || Input.GetMouseButton(0))
            mLastInteractionTime = Time.time;
        // The home url "/" is excluded so NavigateTo("/") is not called again every frame once
        // home. For example, with the last press at 10 s and a Timeout of 60, navigation fires on
        // the first frame after 70 s.
        if (CurrentUrl != "/" && Time.time - mLastInteractionTime > ConfigurationManager.Timeout)
            NavigateTo("/"); //Return to Home on timeout
    }
    #endregion

    #region unityFunction
    private void Start()
    {

        // Trash is null until Unity calls Start on this component.
        Trash = new GameObject("Trash").transform;
    }
    protected void Update()
    {
        CheckTimeOut();
    }
    #endregion

    #region Public Function

    public abstract void Setup();
    public abstract void NavigateTo(string url);
    /// <summary>
    /// Forwards to the abstract string overload with the node's Url.
    /// </summary>
    public virtual void NavigateTo(DataNode pNode)
    {
        NavigateTo(pNode.Url);
    }
    public virtual void OnTouchClick(Vector2 pPosition)
    {
        SimulationModule module;
        // Clicks are ignored while a simulation is playing, and also while the pointer is over a
        // UI element.
        if (BaseApplication.GetModule<SimulationModule> (out module)&& module.isPlaying)
        {
            return;
        }
        if (Utils.IsPointerOverUIObject())
            return;

        Ray ray = BaseApplication.GetInstance().CameraMgr.ScreenPointToRay(pPosition);

        // The origin is pulled back 10 units so RaycastAll also catches colliders very close to
        // the camera. The line after RaycastAll restores it because the same ray is reused for the
        // terrain raycast and zone selection.
        ray.origin += -ray.direction*10;
        RaycastHit[] hits = Physics.RaycastAll(ray);
        List<MapObject> listPoints = new List<MapObject>(); 
        ray.origin += ray.direction * 10;
        bool isActionMade = false;
        // Every hit that has a callback gets it invoked. If even one callback runs, no navigation
        // or zone selection follows.
        for (int i = 0; i < hits.Length; ++i)
        {
            PritetroSelectable pritetroSelectable = hits[i].collider.gameObject.GetComponentInChildren<PritetroSelectable>();

            if(pritetroSelectable != null)
            {
                if (pritetroSelectable.OnSelectableClicked != null)
                {
                    pritetroSelectable.OnSelectableClicked(pritetroSelectable.mapObj);
                    isActionMade = true;
                } else {
                    listPoints.Add(pritetroSelectable.mapObj);
                }
            }
        }

        if (!isActionMade) {
            if (listPoints.Count > 0) //If we selected at least one map Point
            {
                MapObject selectedPoint = listPoints[0];
                //If we have only one track or we don't click on a selectable
                List<Track> listTrack = new List<Track>();
                bool selectorTrackOnly = true;
                // The loop stops at the first clickable Point, so tracks listed after it are never
                // collected. If no clickable Point and no track exist, listPoints[0] stays
                // selected.
                foreach (MapObject point in listPoints)
                {
                    //Priority olnly to the poi that can really be clicked and not to other object linked.
                    if (point is Point && point.gameObject != null && point.gameObject.GetComponentInChildren<PritetroSelectable>().isClickable)
                    {
                        selectedPoint = point;
                        selectorTrackOnly = false;
                        break;
                    }
                    if (point is Track)
                    {
                        listTrack.Add(point as Track);
                        
                    }
                }
                // The nearest track wins only if its closest point lies near the tap on screen;
                // otherwise the tap is treated as a zone selection.
                if (selectorTrackOnly && listTrack.Count > 0)
                {
                    Vector3 worldPos;
                    BaseApplication.GetInstance().WorldMng.RaycastOnTerrain(ray, out worldPos);
                    float distance = float.MaxValue;
                    float currentDistance;
                    Vector3 pointSelected = Vector3.zero;
                    
                    
                  
                    //Searching for the closest track from the hit 
                    for (int i = 0; i < listTrack.Count; i++)
                    {
                        Vector3 p = Mathfx.GetNearestPoint(worldPos, listTrack[i].Points, out currentDistance);
                        if (currentDistance < distance)
                        {
                            selectedPoint = listTrack[i];
                            distance = currentDistance;
                            pointSelected = p;

                        }
                    }
                    //Check if the difference between our track and the hit is not to big ( if it is a zone)
                    CameraManager mng = BaseApplication.GetInstance().CameraMgr;
                    Vector3 pos2d = mng.WorldToScreenPoint(worldPos);
                    Vector3 pos2db = mng.WorldToScreenPoint(pointSelected);
                    pos2d.z = 0;
                    pos2db.z = 0;
                    // Depth is zeroed so this is a pixel distance. A terrain hit at (100,200) and
                    // a track point at (130,240) are 50 apart, which is over 40, so zone selection
                    // runs instead.
                    if (Vector3.Distance(pos2d, pos2db) > 40)
                    {
                        ZoneSelection(ray);
                        return;    
                    }
                }
                string url = selectedPoint.Data.Url;
                //Load selected MapObject object
                BaseApplication.GetInstance().MenuMgr.NavigateTo(url);
            }
            else
            {
                ZoneSelection(ray);
            }
        }
    }

    #endregion


    #region Language
    public abstract void UpdateLanguage();
    #endregion

    #region TemplateAccess

    /// <summary>
    /// Instantiates the node's Behaviour.MainTemplate. Init is called only when the created object
    /// implements IMenu; otherwise the method returns null.
    /// </summary>
    public IMenu CreateMenu(DataNode lNode, Transform parent)
    {
        GameObject main;
        IMenu menu = Utils.CreateObjectWithInterface(lNode.Behaviour.MainTemplate, typeof(IMenu), out main) as IMenu;
        if (menu != null)
        {
            menu.Init(lNode, parent);
        }
        return menu;
    }
    #endregion
}
