/*
 * Builds a scene object for a track polyline from a Style. TrackInfos reads the style keys once
 * per call and loads prefabs for the line, start, end, middle and moveable objects. CreateTrack
 * then adds line geometry chosen by the line count, a bounding box collider with a
 * PritetroSelectable, the decorations and a renderer using the tracks shader. Finally it has
 * TrackInfos destroy the template objects that LoadObject made itself. Decoration copies are
 * parented under the track object, and moving copies placed along the track get a MoveOnTrack
 * given the point list.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public static class TrackBuilder
{
    /// <summary>
    /// Holds one style's settings for a single CreateTrack call; fields without a matching key keep
    /// the defaults set here. deltaHeight and deltaWidth stay unscaled until the geometry and
    /// placing code multiply them by the map scale.
    /// </summary>
    private class TrackInfos
    {
        public GameObject lPrefab;
        public float deltaHeight;
        public float deltaWidth;
        public Color mainColor = Color.black;
        public Color highlightColor = Color.white;
        public Track_Object StartObj = new Track_Object();
        public Track_Object EndObj = new Track_Object();
        public Track_Object MoveableObject = new Track_Object();
        public Track_Object MiddleObj = new Track_Object();
        /// <summary>
        /// Selects the geometry in SetupTrackGeometry_Line: 0 is a stretched prefab, 1 a mesh, 2
        /// two lines, and any other value builds none.
        /// </summary>
        public int lineCount = 1;


        /// <summary>
        /// Filled by splitting the object name on the autoroute pattern; the captured number (entry 1)
        /// picks the "autoroute" style of that number.
        /// </summary>
        public string[] autorouteNumber = new string[1];

        /// <summary>
        /// Settings for one decoration kind, read from keys made of the object key plus a suffix,
        /// such as "track_middleObject_distance".
        /// </summary>
        public  class Track_Object
        {
            public TrackObjectInfos Infos;
            public GameObject Object;
            /// <summary>
            /// Spacing for "regular" placement, scaled by the map scale when the style sets it; the
            /// default 1 is not scaled.
            /// </summary>
            public float distance = 1;
            /// <summary>
            /// Object count for "auto" placement; Placing also raises it by one for each object it
            /// places.
            /// </summary>
            public int nbPoints = 1;
            public string placement = "regular";
            public string typeCircuit = "loop";
            /// <summary>
            /// The prefab's speed, or the style's override; the shared prefab keeps its own.
            /// </summary>
            public float move;

            /// <summary>
            /// Returns early on a null object, leaving Infos null and every default in place.
            /// Otherwise it makes sure the object carries a TrackObjectInfos, whose move value is
            /// the base speed before any override.
            /// </summary>
            public void Init(Style pStyle, GameObject lObject, string obj)
            {
                Object = lObject;
                if (Object == null)
                {
                    return;
                }
                Infos = Object.GetComponent<TrackObjectInfos>();
                if (Infos == null)
                {
                    Infos = Object.AddComponent<TrackObjectInfos>();
                }
                move = Infos.move;

                if(pStyle.InfoExist(obj + "_placement"))
                {
                    placement = pStyle.GetString(obj + "_placement");
                }

                if (pStyle.InfoExist(obj + "_distance"))
                {
                    distance = pStyle.GetFloat(obj + "_distance") * BaseApplication.GetInstance().CoordSystem.Scale;
                }

                if (pStyle.InfoExist(obj + "_nbObjs"))
                {
                    nbPoints = pStyle.GetInteger(obj + "_nbObjs");
                }

                if(pStyle.InfoExist(obj + "_overrideSpeed"))
                {
                    // The override is stored unscaled; checkInfos multiplies it by the map scale.
                    move = pStyle.GetFloat(obj + "_overrideSpeed");
                }

                if (pStyle.InfoExist(obj + "_typeCircuit"))
                {
                    typeCircuit = pStyle.GetString(obj + "_typeCircuit");
                }

            }

        }

        public TrackInfos(Style pStyle)
        {
            if(pStyle.InfoExist("track_mainColor"))
            {
                mainColor = pStyle.GetColor("track_mainColor");
            }

            if (pStyle.InfoExist("track_highlightColor"))
            {
                highlightColor = pStyle.GetColor("track_highlightColor");
            }

            // These textures are static and are loaded only while they are still null.
            if(normalTex == null)
            {
                normalTex = Resources.Load<Texture2D>("track_emptyTex");
            }

            if(highlightTex == null)
            {
                highlightTex = Resources.Load<Texture2D>("track_mask");
            }



            if (pStyle.InfoExist("track_lineCount"))
            {
              lineCount  = pStyle.GetInteger("track_lineCount");
            }

            if (pStyle.InfoExist("track_deltaHeight"))
            {
                deltaHeight = pStyle.GetFloat("track_deltaHeight");
            }

            if (pStyle.InfoExist("track_deltaWidth"))
            {
           
                deltaWidth = pStyle.GetFloat("track_deltaWidth");
            }


            if (pStyle.InfoExist("track_objectAsLine"))
            {
                lPrefab = LoadObject(pStyle, "track_objectAsLine");
            }

            MediaManager lMM = MediaManager.GetInstance();
      
            // Each object is loaded only when its key exists; a failed load gives null, which Init
            // treats as no object.
            if (pStyle.InfoExist("track_startObject"))
            {
                StartObj.Init(pStyle,LoadObject(pStyle, "track_startObject"), "track_startObject");
            }

            if (pStyle.InfoExist("track_endObject"))
            {
                EndObj.Init(pStyle, LoadObject(pStyle, "track_endObject"), "track_endObject");
            }
            if (pStyle.InfoExist("track_moveableObject"))
            {
                MoveableObject.Init(pStyle, LoadObject(pStyle, "track_moveableObject"), "track_moveableObject");
            }
            if (pStyle.InfoExist("track_middleObject"))
            {
                MiddleObj.Init(pStyle, LoadObject(pStyle, "track_middleObject"), "track_middleObject");
            }


        }

        /// <summary>
        /// Takes one of three routes. When a matching _ab_name key exists, it loads from an asset
        /// bundle through MediaManager. When the name matches rex, it uses the "Autoroute" resource
        /// styled by number. Otherwise it loads a resource of that name, or builds a new "ToDelete"
        /// object holding a MediaManager mesh of that name. Any exception is logged and gives null.
        /// </summary>
        private GameObject LoadObject(Style pStyle, string track_object)
        {
            try
            {
                string lName = pStyle.GetString(track_object);

                if (pStyle.InfoExist(track_object + "_ab_name"))
                {
                    return MediaManager.GetInstance()
                    .GetGameObject(pStyle.GetString(track_object + "_ab_name"),
                    pStyle.GetString(track_object));
                }
                else
                {
                    if (rex.IsMatch(lName))
                    {
                        GameObject lAutorouteObject = Resources.Load<GameObject>("Autoroute");
                        // Regex.Split keeps captured groups, so "A12" splits into "", "12", "" and
                        // entry 1 names the style "autoroute12".
                        autorouteNumber = rex.Split(lName);

                        Material lMat = lAutorouteObject.GetComponent<MeshRenderer>().material;
                        Style.ApplyOnMat(Style.GetStyle("autoroute" + autorouteNumber[1]), ref lMat);
                        return lAutorouteObject;
                    }
                    else
                    {
                        GameObject lTempObj = Resources.Load<GameObject>(pStyle.GetString(track_object));
                        if(lTempObj == null)
                        {
                            // The name marks it as a template that Clear destroys once the track
                            // is built.
                            lTempObj = new GameObject("ToDelete");
                            lTempObj.AddComponent<MeshFilter>().sharedMesh = MediaManager.GetInstance().GetMesh(pStyle.GetString(track_object));
                            lTempObj.AddComponent<MeshRenderer>();

                        }
                        return lTempObj;
                    }
                }
            }
            catch (Exception lE)

            {
                Debug.LogError("Erreur de chargement de l'objet " + track_object + " : " + pStyle.GetString(track_object));
                Debug.LogError(lE.Message);
                return null;
            }
        }

        /// <summary>
        /// Destroys only objects named "ToDelete", which are the templates LoadObject created;
        /// copies made by Instantiate carry a "(Clone)" suffix and so stay.
        /// </summary>
        public void Clear()
        {
            if (StartObj.Object != null && StartObj.Object.name == "ToDelete")
            {
                GameObject.Destroy(StartObj.Object);
            }
            if (EndObj.Object != null && EndObj.Object.name == "ToDelete")
            {
                GameObject.Destroy(EndObj.Object);
            }
            if (MoveableObject.Object != null && MoveableObject.Object.name == "ToDelete")
            {
                GameObject.Destroy(MoveableObject.Object);
            }
            if (MiddleObj.Object != null && MiddleObj.Object.name == "ToDelete")
            {
                GameObject.Destroy(MiddleObj.Object);
            }
            if (lPrefab != null && lPrefab.name == "ToDelete")
            {
                GameObject.Destroy(lPrefab);
            }
        }
    }

    /// <summary>
    /// Matches "A" followed by one or two digits and nothing else, such as "A7" or "A12".
    /// </summary>
    static Regex rex = new Regex(@"^A(\d\d?)$");

    public static Texture2D normalTex;
    public static Texture2D highlightTex;
    public static Texture2D highlightTexMulti;

    /// <summary>
    /// Returns null for fewer than two points. Otherwise it builds the track object, named after
    /// the data URL, and sets the owner's normal color to the style's main color and its selected
    /// color to that color at alpha 0.3.
    /// </summary>
    public static GameObject CreateTrack(Vector3[] Points, Style pStyle, MultiTrack multiTrack)
    {
        //========================================================================================
        //   INITIALIZATION
        //========================================================================================

        if (Points == null || Points.Length <= 1) return null;

        TrackInfos v = new TrackInfos(pStyle);



        GameObject trackGameObject = new GameObject(multiTrack.Data.Url);

        //========================================================================================
        //   OBJECT CREATION
        //=========================================================================================

        SetupTrackGeometry_Line(trackGameObject, Points, v);
        // This must come before SetupDecoration, because checkInfos reads this object's
        // PritetroSelectable when it makes decorations selectable.
        SetupTrackCollision(trackGameObject, Points, multiTrack);
        SetupDecoration(trackGameObject, Points, v);
        SetupTrackMaterial(trackGameObject, v.mainColor);

        trackGameObject.isStatic = true;

        multiTrack.normalColor = v.mainColor;

        multiTrack.selectedColor = v.mainColor;
        multiTrack.selectedColor.a = 0.3f;

        // Runs after every Instantiate, since the templates it destroys are the originals those
        // copies came from.
        v.Clear();

        return trackGameObject;
    }

    /// <summary>
    /// Follows the same steps for a single Track, except that a short point list is also logged
    /// with the track name.
    /// </summary>
    public static GameObject CreateTrack(Track track, Style pStyle)
    {

        //========================================================================================
        //   INITIALIZATION
        //========================================================================================

        if (track.Points == null || track.Points.Length <= 1)
        {
            Debug.LogError("Issue with  track : " + track.Data.Name);
            return null;
        }


        TrackInfos v = new TrackInfos(pStyle);

        GameObject trackGameObject = new GameObject(track.Data.Url);

        //========================================================================================
        //   OBJECT CREATION
        //=========================================================================================

        SetupTrackGeometry_Line(trackGameObject, track.Points, v);
        SetupTrackCollision(trackGameObject, track.Points, track);
        SetupDecoration(trackGameObject, track.Points, v);
        SetupTrackMaterial(trackGameObject, v.mainColor);

        trackGameObject.isStatic = true;

        track.normalColor = v.mainColor;

        track.selectedColor = track.normalColor;
        track.selectedColor.a = 0.3f;

        v.Clear();

        return trackGameObject;
    }



    #region setup

    /// <summary>
    /// The renderer is added even when the geometry step made no mesh. Renderer.material gives it
    /// its own material instance, so setting the color leaves the shared asset unchanged.
    /// </summary>
    static void SetupTrackMaterial(GameObject trackGameObject, Color baseColor)
    {
        MeshRenderer lMr = trackGameObject.AddComponent<MeshRenderer>();
       
        Shader track = Shader.Find("tracks");
       
        lMr.material.shader = track;
        lMr.material.color = baseColor;
    }

    /// <summary>
    /// Fits a box to the world-space bounds of the points, converted into the track's local space:
    /// points (0,0,0) and (10,2,4) give size (10,2,4) and center (5,1,2). The PritetroSelectable
    /// ties the object to its Track.
    /// </summary>
    static void SetupTrackCollision(GameObject trackGameObject, Vector3[] points, Track pTrack)
    {

        Vector3 lMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 lMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

        for (int i = 0; i < points.Length; i++)
        {
            if (points[i].x < lMin.x) lMin.x = points[i].x;
            if (points[i].y < lMin.y) lMin.y = points[i].y;
            if (points[i].z < lMin.z) lMin.z = points[i].z;

            if (points[i].x > lMax.x) lMax.x = points[i].x;
            if (points[i].y > lMax.y) lMax.y = points[i].y;
            if (points[i].z > lMax.z) lMax.z = points[i].z;
        }

        BoxCollider lB = trackGameObject.AddComponent<BoxCollider>();
        Vector3 lLocalMin = trackGameObject.transform.InverseTransformPoint(lMin);
        Vector3 lLocalMax = trackGameObject.transform.InverseTransformPoint(lMax);
        lB.size = lLocalMax - lLocalMin;
        lB.center = lLocalMin + ((lLocalMax - lLocalMin) / 2);

        PritetroSelectable lSelectable = trackGameObject.AddComponent<PritetroSelectable>();
        lSelectable.mapObj = pTrack;

    }

    static void SetupDecoration(GameObject trackGameObject, Vector3[] points, TrackInfos v)
    {
        // Two cross products with up leave the horizontal part of the direction from the second
        // point back to the first; the end object is turned along it.
        Vector3 lStartDir = Vector3.Cross(Vector3.up, (((points[0] - points[1]).normalized)));
        lStartDir = Vector3.Cross(lStartDir, Vector3.up);
        Quaternion lEndRotation = Quaternion.LookRotation(lStartDir);

        float lScale = BaseApplication.GetInstance().CoordSystem.Scale;

        if (v.StartObj.Object != null && v.StartObj.Infos != null)
        {
            Transform goStart = GameObject.Instantiate(v.StartObj.Object, trackGameObject.transform).transform;
            goStart.localScale *= lScale;
            // Sits at the first point, raised by its TrackObjectInfos height times the map scale.
            // Start and end objects are skipped unless Init found both the object and its Infos.
            goStart.position = (points[0] + (Vector3.up * (v.StartObj.Infos.overrideHeight * lScale)));
            checkInfos(trackGameObject,goStart, v.StartObj.Infos, v.StartObj.move);

        }
        if (v.EndObj.Object != null && v.EndObj.Infos != null)
        {

            Transform goEnd = GameObject.Instantiate(v.EndObj.Object, Vector3.zero, lEndRotation).transform;
            goEnd.localScale *= lScale;
            goEnd.position = (points[points.Length - 1] + (Vector3.up * (v.EndObj.Infos.overrideHeight * lScale)));
            checkInfos(trackGameObject, goEnd, v.EndObj.Infos, v.EndObj.move);
        }

        if (v.MiddleObj.Object != null)
        {
            Placing(trackGameObject, points, v, v.MiddleObj);
        }


        if (v.MoveableObject.Object != null)
        {
            Placing(trackGameObject, points, v, v.MoveableObject);
        }
    }

    /// <summary>
    /// Spreads copies of one decoration along the points according to its placement. "regular"
    /// divides total length by distance, "auto" uses nbPoints, "points" puts one at each inner
    /// point facing the next, and any other value places nothing. Each copy is raised by the scaled
    /// deltaHeight.
    /// </summary>
    private static void Placing(GameObject trackGameObject, Vector3[] points, TrackInfos v, TrackInfos.Track_Object trackObject)
    {
        float lScale = BaseApplication.GetInstance().CoordSystem.Scale;

        // A round trip appends the points in reverse, so [a, b, c] becomes [a, b, c, c, b, a] and
        // later fractions run back along the way out.
        if ( trackObject.typeCircuit == "aller_retour")
        {
            List<Vector3> lPointList = new List<Vector3>();
            lPointList.AddRange(points);
            for (int i = points.Length-1; i >= 0; i--)
            {
                lPointList.Add(points[i]);
            }
            points = lPointList.ToArray();
        }

            TrackUtils lTu = new TrackUtils(points);
            int lNmOfBuilding = 0;
            switch (trackObject.placement)
            {
                case "regular":
                    // With total length 100 and distance 30 this gives 3, and the loop below
                    // places 2 objects at fractions 1/3 and 2/3, none at the ends.
                    lNmOfBuilding = Mathf.FloorToInt(lTu.TotalLength / trackObject.distance);
                    break;
                case "auto":
                    lNmOfBuilding = trackObject.nbPoints;
                    break;
                case "points":
                    // Runs from the second point to the one before the last, each copy looking
                    // toward the next point; on a round trip it walks the doubled list.
                    for (int i = 1; i < points.Length - 1; i++)
                    {

                        Addbuilding(trackGameObject,
                                    points,
                                    points[i] +
                                    (Vector3.up * (v.deltaHeight * lScale)),
                                    points[i + 1] +
                                    (Vector3.up * (v.deltaHeight * lScale)),
                                    trackObject);

                    }
                    break;
                default:
                    break;
            }

            if (trackObject.placement == "regular" || trackObject.placement == "auto")
            {
                // isSecond is true past the middle by integer division: with 4 objects, i runs 1
                // to 3 and only i = 3 passes 4 / 2. nbPoints grows once per copy, but the loop
                // bound was already fixed in lNmOfBuilding.
                for (int i = 1; i < lNmOfBuilding; i++)
                {
                    Vector3 pos = lTu.GetPosOnTrack((float)i / lNmOfBuilding, out Vector3 lDir);
                    pos += (Vector3.up * (v.deltaHeight * lScale));
                    Addbuilding(trackGameObject, points, pos, pos + lDir, trackObject,  (i > lNmOfBuilding / 2));
                    trackObject.nbPoints++;
                }

            }
    }
    /// <summary>
    /// Parents the object to the track and gives selectable objects a PritetroSelectable sharing
    /// the track's map object and click handler. When the speed is not zero, it adds a MoveOnTrack
    /// with that speed times the map scale.
    /// </summary>
    private static void checkInfos(GameObject trackGameObject,Transform trackBuilding, TrackObjectInfos info, float move)
    {
        trackBuilding.SetParent(trackGameObject.transform);

        if (info.selectable)
        {
            PritetroSelectable lSelectable = trackBuilding.gameObject.AddComponent<PritetroSelectable>();
            lSelectable.mapObj = trackGameObject.GetComponent<PritetroSelectable>().mapObj;
            lSelectable.OnSelectableClicked = trackGameObject.GetComponent<PritetroSelectable>().OnSelectableClicked;

        }

        if(move != 0)
        {
           MoveOnTrack mv = trackBuilding.gameObject.AddComponent<MoveOnTrack>();
            mv.speed = move * BaseApplication.GetInstance().CoordSystem.Scale;
        }
    }
    /// <summary>
    /// Creates one copy at position facing lookAtPoint, scaled by the map scale and parented to the
    /// track. Any MoveOnTrack on it, whether from the prefab or added by checkInfos, then gets the
    /// points and the second-half flag.
    /// </summary>
    private static void Addbuilding(GameObject trackGameObject, Vector3[] points, Vector3 position, Vector3 lookAtPoint, TrackInfos.Track_Object track_Object, bool isSecond = false)
    {
        
        Transform trackBuilding = GameObject.Instantiate(track_Object.Object, position, Quaternion.identity).transform;


        trackBuilding.LookAt(lookAtPoint);
        trackBuilding.localScale *= BaseApplication.GetInstance().CoordSystem.Scale;
        trackBuilding.SetParent(trackGameObject.transform);

        if(track_Object.Infos != null)
        {
            checkInfos(trackGameObject, trackBuilding, track_Object.Infos, track_Object.move);
        }

        

        if (trackBuilding.GetComponent<MoveOnTrack>() != null)
        {
            trackBuilding.GetComponent<MoveOnTrack>().Init(points, isSecond);
        }
    }

    static void SetupTrackGeometry_Line(GameObject trackGameObject, Vector3[] points, TrackInfos v)
    {
        switch (v.lineCount)
        {
            // Case 0 needs the track_objectAsLine prefab loaded into lPrefab.
            case 0:
                SetupNoLineTrackGeometry(trackGameObject, points, v.deltaHeight, v.lPrefab);
                break;
            case 1:
                SetupOneLineTrackGeometry(trackGameObject, points, v.deltaHeight);
                break;
            case 2:
                SetupDoubleLineTrackGeometry(trackGameObject, points, v.deltaHeight, v.deltaWidth, v.StartObj.Infos, v.EndObj.Infos);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Reads only points[0] and points[1]: one copy of obj starts at the first point and faces the
    /// second.
    /// </summary>
    static void SetupNoLineTrackGeometry(GameObject trackGameObject, Vector3[] points, float deltaHeight, GameObject obj)
    {

        Vector3 start = points[0];
        Vector3 end = points[1];
        float lLength = (end - start).magnitude;

        float lScale = BaseApplication.GetInstance().CoordSystem.Scale;

        GameObject lLine = GameObject.Instantiate(obj,
            start,
            Quaternion.LookRotation(end - start));
        lLine.transform.SetParent(trackGameObject.transform);
        // The depth scale is stretched by the segment length, and only x and y are scaled by the map
        // scale.
        lLine.transform.localScale = Vector3.Scale(lLine.transform.localScale, new Vector3(1f, 1f, lLength));
        lLine.transform.localScale = new Vector3(lLine.transform.localScale.x * lScale, lLine.transform.localScale.y * lScale, lLine.transform.localScale.z);
    }

    /// <summary>
    /// Builds a tube with a triangular cross-section. Each point gets three vertices, two above it
    /// spread sideways and one below, which join the next point's three through six triangles, with
    /// a cap closing each end. N points give 3N vertices and 18(N-1)+6 indices, so N = 2 gives 6
    /// and 24.
    /// </summary>
    static void SetupOneLineTrackGeometry(GameObject trackGameObject, Vector3[] points, float deltaHeight)
    {
        MeshFilter meshFilter = trackGameObject.AddComponent<MeshFilter>();

        meshFilter.mesh.Clear();

        Vector3[] vertices = new Vector3[points.Length * 3];

        Vector2[] uvs = new Vector2[points.Length * 3];
        Vector2[] uvs2 = new Vector2[points.Length * 3];
        Vector4[] tangents = new Vector4[points.Length * 3];

        Vector3 lMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 lMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);

        for (int i = 0; i < points.Length; i++)
        {
            if (points[i].x < lMin.x) lMin.x = points[i].x;
            if (points[i].y < lMin.y) lMin.y = points[i].y;
            if (points[i].z < lMin.z) lMin.z = points[i].z;

            if (points[i].x > lMax.x) lMax.x = points[i].x;
            if (points[i].y > lMax.y) lMax.y = points[i].y;
            if (points[i].z > lMax.z) lMax.z = points[i].z;
        }


        int n = 0;
        float t = 0;

        for (int i = 0; i < vertices.Length; i += 3)
        {
            Vector3 lSideNormal;

            // Inner points average the horizontal normals of the two segments around them; the
            // first and last points use their single segment.
            if (i != 0 && i < vertices.Length - 3)
            {
                Vector3 lPrevNormal = Vector3.Cross(Vector3.up, (points[n] - points[n - 1]).normalized);
                Vector3 lNextNormal = Vector3.Cross(Vector3.up, (points[n + 1] - points[n]).normalized);

                lSideNormal = (lPrevNormal + lNextNormal) * 0.5f;
            }
            else if (i == 0)
            {
                lSideNormal = Vector3.Cross(Vector3.up, (points[n + 1] - points[n]).normalized);
            }
            else
            {
                lSideNormal = Vector3.Cross(Vector3.up, (points[n] - points[n - 1]).normalized);
            }

            // t stays 0, so u is i / (3N): with 4 points the rings get 0, 0.25, 0.5 and 0.75. v
            // runs 0, 0.5, 1 across each ring's three vertices.
            float tDelta = 1f / vertices.Length;

            uvs[i] = new Vector2(t + (i * tDelta), 0);
            uvs[i + 1] = new Vector2(t + (i * tDelta), 0.5f);
            uvs[i + 2] = new Vector2(t + (i * tDelta), 1);

            // Every vertex carries the lowest and highest y of the whole track.
            uvs2[i] = new Vector2(lMin.y, lMax.y);
            uvs2[i + 1] = new Vector2(lMin.y, lMax.y);
            uvs2[i + 2] = new Vector2(lMin.y, lMax.y);

            // The half size is 40 map units, scaled: with scale 0.5 the top vertices sit 20 above
            // the point and 20 to each side, and the bottom one sits 20 below.
            float lHalfSize = 40 * BaseApplication.GetInstance().CoordSystem.Scale;

            vertices[i] = points[n] + (Vector3.up * lHalfSize) + (lSideNormal * -lHalfSize);
            vertices[i + 1] = points[n] + (Vector3.up * lHalfSize) + (lSideNormal * lHalfSize);
            vertices[i + 2] = points[n] + (Vector3.down * lHalfSize);

            // Tangents hold each vertex's offset from its point, and the implicit conversion sets
            // w to 0.
            tangents[i] = vertices[i] - points[n];
            tangents[i + 1] = vertices[i + 1] - points[n];
            tangents[i + 2] = vertices[i + 2] - points[n];

            n++;
        }

        meshFilter.mesh.vertices = vertices;
        meshFilter.mesh.uv = uvs;
        meshFilter.mesh.tangents = tangents;
        meshFilter.mesh.uv2 = uvs2;
        meshFilter.mesh.UploadMeshData(false);

        int[] triangles = new int[(points.Length * 18) - 18 + 6];

        n = 0;

        // For ring n and the next ring n+3, vertices n and n+1 form the top face, n+1 and n+2 one
        // lower side, and n and n+2 the other, with two triangles each.
        for (int i = 0; i < triangles.Length - 6; i += 18)
        {
            triangles[i] = n + 1;
            triangles[i + 1] = n;
            triangles[i + 2] = n + 4;

            triangles[i + 3] = n + 4;
            triangles[i + 4] = n;
            triangles[i + 5] = n + 3;

            triangles[i + 6] = n + 1;
            triangles[i + 7] = n + 4;
            triangles[i + 8] = n + 5;

            triangles[i + 9] = n + 1;
            triangles[i + 10] = n + 5;
            triangles[i + 11] = n + 2;

            triangles[i + 12] = n + 3;
            triangles[i + 13] = n;
            triangles[i + 14] = n + 2;

            triangles[i + 15] = n + 3;
            triangles[i + 16] = n + 2;
            triangles[i + 17] = n + 5;

            n += 3;
        }

        // End caps: the first ring, and the last ring in reverse order, so the two caps wind
        // opposite ways.
        triangles[triangles.Length - 6] = 0;
        triangles[triangles.Length - 5] = 1;
        triangles[triangles.Length - 4] = 2;

        triangles[triangles.Length - 3] = vertices.Length - 1;
        triangles[triangles.Length - 2] = vertices.Length - 2;
        triangles[triangles.Length - 1] = vertices.Length - 3;

        meshFilter.mesh.triangles = triangles;
        // Recalculated normals average over the faces sharing a vertex, so shading is smoothed
        // around the tube edges.
        meshFilter.mesh.RecalculateNormals();

    }

    /// <summary>
    /// Draws two LineRenderer children to the left and right of the center line, each with a copy
    /// of ChairliftLineMat and a ChairliftLineSize holding the camera and points. width and
    /// deltaHeight arrive unscaled and are multiplied by the map scale here.
    /// </summary>
    private static void SetupDoubleLineTrackGeometry(GameObject trackGameObject, Vector3[] points, float deltaHeight, float width, TrackObjectInfos startInfos, TrackObjectInfos endInfos)
    {
        Vector3[] leftSide = new Vector3[points.Length];
        Vector3[] rightSide = new Vector3[points.Length];

        GameObject lOneGo = new GameObject("LineLeft");
        lOneGo.transform.SetParent(trackGameObject.transform);
        LineRenderer lLineOne = lOneGo.AddComponent<LineRenderer>();
        lLineOne.positionCount = leftSide.Length;
        lLineOne.material = new Material(Resources.Load<Material>("ChairliftLineMat"));
        lOneGo.transform.localPosition = Vector3.zero;
        ChairliftLineSize sizeOne = lOneGo.AddComponent<ChairliftLineSize>();
        sizeOne.cam = BaseApplication.GetInstance().CameraMgr.transform;

        sizeOne.Points = points;

        GameObject lTwoGo = new GameObject("LineRight");
        lTwoGo.transform.SetParent(trackGameObject.transform);

        LineRenderer lLineTwo = lTwoGo.AddComponent<LineRenderer>();
        lLineTwo.positionCount = rightSide.Length;
        lLineTwo.material = new Material(Resources.Load<Material>("ChairliftLineMat"));
        lTwoGo.transform.localPosition = Vector3.zero;
        ChairliftLineSize sizeTwo = lTwoGo.AddComponent<ChairliftLineSize>();
        sizeTwo.cam = BaseApplication.GetInstance().CameraMgr.transform;
        sizeTwo.Points = points;

        float lHalfWidth = width / 2;
        float lScale = BaseApplication.GetInstance().CoordSystem.Scale;
        for (int i = 0; i < points.Length; i++)
        {

            Vector3 lPrevNormal = Vector3.zero;

            Vector3 lNextNormal = Vector3.zero;

            if (i != 0)
            {
                lPrevNormal = Vector3.Cross(Vector3.up, (points[i] - points[i - 1]).normalized);
            }

            if (i != leftSide.Length - 1)
            {
                lNextNormal = Vector3.Cross(Vector3.up, (points[i + 1] - points[i]).normalized);
            }

            Vector3 lSideNormal;

            if (i != 0 && i != leftSide.Length - 1)
            {
                lSideNormal = (lPrevNormal + lNextNormal) * 0.5f;
            }
            else
            {
                // At an end, one of the two normals is zero, so the sum equals the single
                // segment's normal.
                lSideNormal = lPrevNormal + lNextNormal;
            }

            // The first and last positions use the start and end objects' overrideHeight and
            // overrideWidth in place of deltaHeight and width. Without such an object its Infos is
            // null, and the usual offsets apply.
            if (i == 0 && startInfos != null)
            {
                leftSide[i] =  points[i]  + (Vector3.up * startInfos.overrideHeight * lScale) - (lSideNormal * (startInfos.overrideWidth / 2) * lScale);
                rightSide[i] = points[i]  + (Vector3.up * startInfos.overrideHeight * lScale) + (lSideNormal * (startInfos.overrideWidth / 2) * lScale);
            }
            else if( i == points.Length -1 && endInfos != null)
            {
                leftSide[i] =  points[i] + (Vector3.up * endInfos.overrideHeight * lScale) - (lSideNormal * (endInfos.overrideWidth / 2) * lScale);
                rightSide[i] = points[i]  + (Vector3.up * endInfos.overrideHeight * lScale) + (lSideNormal * (endInfos.overrideWidth / 2) * lScale);
            }
            else
            {
                leftSide[i] =  points[i] + (Vector3.up * deltaHeight * lScale) - (lSideNormal * lHalfWidth * lScale);
                rightSide[i] =  points[i] + (Vector3.up * deltaHeight * lScale) + (lSideNormal * lHalfWidth * lScale);
            }
        }

        for (int i = 0; i < points.Length; i++)
        {
            lLineOne.SetPosition(i, leftSide[i]);
            lLineTwo.SetPosition(i, rightSide[i]);
        }
    }

    #endregion setup
}
