using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Overlay of the scene's walkable graph, shown in the editor.
/// </summary>
public class PathsViewer : MonoBehaviour
{
    public Text uiText;

    private Map m_map;

    public Map map
    {
        get { return m_map; }
        set
        {
            m_map = value;
            int links = 0;
            foreach (Map.Node n in value.nodes)
                links += n.links.Count;
            uiText.text = value.nodes.Count + " nodes, " + links / 2 + " paths";
        }
    }
}
