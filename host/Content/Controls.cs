using System.Linq;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The input's trace fields, and the three roots of tutorial prompts that a level holds
    /// (BaseInputManager shows the sprites of the one for the input device in use).
    /// </summary>
    public static class Controls
    {
        static readonly string[] PromptRoots = { "Tuts Keyboard", "Tuts Xbox", "Tuts Other Controller" };

        /// <summary>
        /// device= the peripheral in use, scheme= the name of its control scheme, jump= the binding
        /// of Jump, prompts= the prompt roots that show (without "Tuts " and spaces).
        /// </summary>
        public static void Register()
        {
            Content.TraceFields.Add(("device", () => Input(input => input.CurrentPeripheral.ToString())));
            Content.TraceFields.Add(("scheme", () => Input(input => input.CurrentSchemeName())));
            Content.TraceFields.Add(("jump", () => Input(input => input.KeyBindingName(InputManager.Key.Jump))));
            Content.TraceFields.Add(("prompts", Prompts));
        }

        /// <summary>A field of the level's InputManager, or "-" where there is none.</summary>
        static string Input(System.Func<InputManager, string> field)
        {
            InputManager input = Object.FindObjectOfType<InputManager>();
            return input != null ? field(input) : "-";
        }

        static string Prompts()
        {
            string[] shown = PromptRoots.Select(GameObject.Find).Where(root => root != null && root.GetComponent<SpriteRenderer>().enabled)
                .Select(root => root.name.Substring("Tuts ".Length).Replace(" ", "")).ToArray();
            return shown.Length > 0 ? string.Join("|", shown) : "-";
        }

        /// <summary>The prompt roots of a level, each a sprite with a sprite below it.</summary>
        public static void BuildPrompts()
        {
            foreach (string name in PromptRoots)
            {
                GameObject root = new GameObject(name, typeof(SpriteRenderer));
                Content.Child(root, "Jump").AddComponent<SpriteRenderer>();
            }
        }
    }
}
