/*
 * Places a "you are here" marker at the configured GPS position, projected onto the terrain. Each
 * frame it turns the marker to face the camera's view direction and caps its on-screen size. Setup
 * must run first, because it fetches the camera that UpdateModule uses.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class YouAreHerePOI : MonoBehaviour, IModule
{
    Camera cam;
    public float farSizeFactor = 0.4f;

    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public bool SetMode(int pMode)
    {
        return true;
    }

    public Vector3 WorldCoordinates { get; private set; }

    public IEnumerator Setup(List<DataNode> pNode = null)
    {
        cam = BaseApplication.GetInstance().CameraMgr.GetCamera();

        float scale = Screen.currentResolution.width / 1920f;

        farSizeFactor *= scale;
        GameObject lGo = Instantiate(Resources.Load<GameObject>("Here"));
        lGo.transform.SetParent(transform);
        // The child mesh is offset and sized in proportion to screen width over 1920.
        lGo.transform.position = new Vector3(0, 352, 0) * scale;
        lGo.transform.localScale = new Vector3(260, 705, 260) * scale;

        Material mat = lGo.transform.GetComponent<MeshRenderer>().material;
        Style.ApplyOnMat(Style.GetStyle("YouAreHere"), ref mat);

        // GPS is converted to world coordinates, then projected vertically onto the terrain.
        WorldCoordinates = BaseApplication.GetInstance().CoordSystem.GPSToWorld(ConfigurationManager.TabCoord);
        WorldCoordinates = BaseApplication.GetInstance().WorldMng.VerticalProjectPositionsOnTerrain(WorldCoordinates);
        transform.position = WorldCoordinates;
        yield break;
    }

    public void UpdateModule()
    {
        // Looking along the camera's forward axis keeps the marker oriented the same way as the
        // camera.
        Vector3 direction = cam.transform.forward;
        Vector3 dirRight = cam.transform.right * 44;

        Vector3 pos = this.transform.position + direction;
        this.transform.LookAt(pos);

        // Reset to 1 before measuring, so the shrink factor is not applied on top of the previous
        // one.
        this.transform.localScale = Vector3.one;

        Vector3 pc = cam.WorldToScreenPoint(this.transform.position);
        // On-screen pixel span of 44 world units to the camera's right, measured at the marker.
        float pc2 = (cam.WorldToScreenPoint(this.transform.position + dirRight) - pc).magnitude;
        float realSize = 5 * 2 * 1.1f;

        // Above 11 px the scale becomes 11 / span; for example, 0.25 when the span is 44 px.
        // Otherwise it stays 1.
        if (pc2 > realSize)
        {
            float coef = Mathf.Max((pc2 / realSize), 1);

            this.transform.localScale = this.transform.localScale / coef;
        }
    }

    void Update()
    {
        UpdateModule();
    }

    public void UpdateLanguage()
    {
        // Reapplies the YouAreHere style to the child mesh's material.
        Material mat = transform.GetComponentInChildren<MeshRenderer>().material;
        Style.ApplyOnMat(Style.GetStyle("YouAreHere"), ref mat);
    }
}
