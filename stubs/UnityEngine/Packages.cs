// Stand-ins for Unity packages: Localization (a string table that the host fills), the Input System
// (display text of a binding path), TextMesh Pro (a text component). Not the packages.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Localization
{
    public class LocalizedString
    {
        /// <summary>
        /// The current locale's entries, by key; the host fills it.
        /// </summary>
        public static readonly Dictionary<string, string> StringTable = new Dictionary<string, string>();

        public LocalizedString(string p_entry = null)
        {
            TableEntryReference = p_entry;
        }

        public string TableEntryReference { get; }
        public bool IsEmpty => string.IsNullOrEmpty(TableEntryReference);

        public string GetLocalizedString()
        {
            return StringTable.TryGetValue(TableEntryReference, out string text) ? text : $"No translation found for '{TableEntryReference}'";
        }
    }
}

namespace UnityEngine.InputSystem
{
    public struct InputBinding
    {
        public enum DisplayStringOptions
        {
            DontIncludeInteractions = 4
        }
    }

    /// <summary>
    /// An action with one binding, such as "&lt;Keyboard&gt;/f".
    /// </summary>
    public class InputAction
    {
        private readonly string _bindingPath;

        public InputAction(string p_bindingPath)
        {
            _bindingPath = p_bindingPath;
        }

        /// <summary>
        /// The bound control's name with a capital first letter: "&lt;Keyboard&gt;/f" gives "F".
        /// </summary>
        public string GetBindingDisplayString(InputBinding.DisplayStringOptions p_options = 0)
        {
            string control = _bindingPath.Substring(_bindingPath.LastIndexOf('/') + 1);
            return char.ToUpperInvariant(control[0]) + control.Substring(1);
        }

        /// <summary>
        /// The one binding belongs to every group.
        /// </summary>
        public string GetBindingDisplayString(string p_group)
        {
            return GetBindingDisplayString();
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text { get; set; }

        public void SetText(string p_text)
        {
            text = p_text;
        }
    }
}
