// Stand-in for the studio's debug-menu framework. Create() adds the menu once, on an object kept across
// scene loads. Each GUI pass it finds the active scripts that implement DebugGUI.Element and asks them,
// in Order() order, to draw: inside the menu while it is open (the "Debug" button opens and closes it),
// outside it otherwise.
using System.Linq;
using UnityEngine;

public class DebugGUI : MonoBehaviour
{
    public interface Element
    {
        /// <summary>Draws the element's controls; inMenu tells whether the debug menu is open.</summary>
        void DisplayGUI(bool inMenu);
        /// <summary>Lower first.</summary>
        int Order();
    }

    private static DebugGUI sInstance;
    private bool mOpen;

    public static void Create()
    {
        if (sInstance != null) return;
        GameObject holder = new GameObject("DebugGUI");
        DontDestroyOnLoad(holder);
        sInstance = holder.AddComponent<DebugGUI>();
    }

    void OnGUI()
    {
        if (GUILayout.Button("Debug")) mOpen = !mOpen;
        foreach (Element element in FindObjectsOfType(typeof(MonoBehaviour)).OfType<Element>().OrderBy(e => e.Order()))
        {
            element.DisplayGUI(mOpen);
        }
    }
}
