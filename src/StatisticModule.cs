/*
 * Appends one line per user action (consultation, simulation or mail) to a text file for the local
 * day. Each line holds a timestamp, the node id, the content's id field, the URL, the action type
 * and the node name, separated by semicolons. Setup only creates the target directory; the other
 * module hooks do nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class StatisticModule : MonoBehaviour, IModule
{
    private string urlPrefix;

    public IEnumerator Setup(List<DataNode> pNode = null)
    {
        var path = GetFilePath();
        // Creates the directory for the current day's file path before anything is written.
        Directory.CreateDirectory(Path.GetDirectoryName(path));

        yield break;
    }

    public void UpdateModule()
    {
    }

    public void Activate()
    {
    }

    public void Deactivate()
    {
    }

    public bool SetMode(int pMode)
    {
        return true;
    }
    
    public void RegisterConsultation(string url)
    {
        RegisterUserAction(url, "consultation");
    }
    
    public void RegisterSimulation(string url)
    {
        RegisterUserAction(url, "simulation");
    }

    public void SendInfo(string url)
    {
        RegisterUserAction(url, "mail");
    }

    private void RegisterUserAction(string url, string actionTypeIdentifier)
    {
        string name = "";
        var node = DataManager.GetInstance().GetNode(url);
        string nodeId = "";
        string nodeJsonId = "";
        // Unknown URLs are still logged, with empty id and name fields.
        if (node != null)
        {
            name = node.Name;
            nodeId = node.Id;
            nodeJsonId = (string)node.ContentNode["id"];
        }

        // The timestamp is local time in yyyy/MM/dd-HH:mm:ss format.
        var componentToWrite = DateTime.Now.ToString("yyyy/MM/dd-HH:mm:ss") + ";" + 
                                nodeId + ";" + nodeJsonId + ";" + url + ";" +actionTypeIdentifier + ";" + name;
        // Opened in append mode and closed after each line, so earlier lines are kept.
        using (StreamWriter file = new StreamWriter(GetFilePath(), append: true))
        {
            file.WriteLine(componentToWrite);
        }
    }

    private string GetFilePath()
    {
        // Stats/stats_<yyyyMMdd>.txt, two levels above StreamingAssets, so a new file starts each
        // local day.
        return Path.Combine(Application.streamingAssetsPath, "../../Stats/stats_" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
    }

    public void UpdateLanguage()
    {
    }
}
