using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A module created from config.json: set up once with every data node, then updated and told the
/// language.
/// </summary>
public interface IModule
{
    IEnumerator Setup(List<DataNode> pNode = null);
    void UpdateModule();
    void Activate();
    void Deactivate();
    bool SetMode(int pMode);
    void UpdateLanguage();
}
