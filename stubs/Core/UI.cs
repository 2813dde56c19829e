// Stand-in for the maker's UI framework, ElleLia.Core.UI: panel elements with named references, and
// panel controllers built from scheme assets. Written from the module's calls; not the framework.
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.UI.Data;
using UnityEngine;

namespace ElleLia.Core.UI.Data
{
    public class UiElement : MonoBehaviour
    {
        public Transform Transform => transform;

        /// <summary>
        /// The component on the descendant object of that name; null when there is none.
        /// </summary>
        public T GetReference<T>(string p_name)
        {
            Transform found = Find(transform, p_name);
            return found == null ? default : found.GetComponent<T>();
        }

        private static Transform Find(Transform p_parent, string p_name)
        {
            for (int i = 0; i < p_parent.childCount; i++)
            {
                Transform child = p_parent.GetChild(i);
                Transform found = child.gameObject.name == p_name ? child : Find(child, p_name);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// What a panel controller is built from: its panel, the scene, and the player it shows.
    /// </summary>
    public struct PanelControllerBaseData
    {
        public UiElement Panel;
        public ISceneContainer SceneContainer;
        public IObjectContainer PlayerContainer;
    }
}

namespace ElleLia.Core.UI.Logic
{
    public abstract class PanelController
    {
        protected PanelController(ref PanelControllerBaseData p_baseData)
        {
            Panel = p_baseData.Panel;
            SceneContainer = p_baseData.SceneContainer;
        }

        public UiElement Panel { get; }
        public ISceneContainer SceneContainer { get; }

        public virtual void OnStart() { }

        /// <summary>
        /// Without animations every change is instant.
        /// </summary>
        public void ShowHidePanel(bool p_show, bool p_instant)
        {
            Panel.Transform.gameObject.SetActive(p_show);
        }
    }

    public abstract class PanelControllerSchemeSO : ScriptableObject
    {
        public abstract PanelController CreatePanelController(ref PanelControllerBaseData p_baseData);
    }
}
