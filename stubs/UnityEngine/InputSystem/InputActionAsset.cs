// Stand-in for Unity's Input System assets (InputActionMap, InputActionAsset, InputActionReference): not the
// package; only the members this project calls. An asset is read from Unity's .inputactions JSON.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace UnityEngine.InputSystem
{
    public partial class InputActionMap
    {
        private readonly List<InputAction> actionList = new List<InputAction>();

        public string name { get; }

        public InputActionMap(string name = null) => this.name = name;

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            // Only names are matched, ignoring case, so an action ID finds nothing in this stub,
            // unlike Unity, which also accepts IDs.
            InputAction action = actionList.Find(a => string.Equals(a.name, actionNameOrId, StringComparison.OrdinalIgnoreCase));
            if (action == null && throwIfNotFound) throw new ArgumentException($"No action '{actionNameOrId}' in '{name}'", nameof(actionNameOrId));
            return action;
        }

        public InputAction AddAction(string name, InputActionType type = default, string binding = null)
        {
            // A duplicate name is added without a check in this stub, and FindAction then returns
            // the first match, unlike Unity, which throws on a duplicate action name.
            InputAction action = new InputAction(name, type, binding);
            actionList.Add(action);
            return action;
        }
    }

    public partial class InputActionAsset : ScriptableObject
    {
        // What Unity serializes: Instantiate copies the JSON and the copy builds its own maps and actions.
        private string json;
        [NonSerialized] private List<InputActionMap> maps;

        private List<InputActionMap> actionMaps => maps ??= Parse(json);

        internal static InputActionAsset FromJson(string json)
        {
            InputActionAsset asset = CreateInstance<InputActionAsset>();
            asset.json = json;
            return asset;
        }

        public InputActionMap FindActionMap(string nameOrId, bool throwIfNotFound = false)
        {
            // Only names are matched, ignoring case, so a map ID finds nothing in this stub,
            // unlike Unity, which also accepts IDs.
            InputActionMap map = actionMaps.Find(m => string.Equals(m.name, nameOrId, StringComparison.OrdinalIgnoreCase));
            if (map == null && throwIfNotFound) throw new ArgumentException($"Cannot find action map '{nameOrId}' in '{name}'", nameof(nameOrId));
            return map;
        }

        public InputActionMap AddActionMap(string name)
        {
            InputActionMap map = new InputActionMap(name);
            actionMaps.Add(map);
            return map;
        }

        private static List<InputActionMap> Parse(string json)
        {
            List<InputActionMap> result = new List<InputActionMap>();
            if (json == null) return result;
            using JsonDocument document = JsonDocument.Parse(json);
            foreach (JsonElement m in document.RootElement.GetProperty("maps").EnumerateArray())
            {
                InputActionMap map = new InputActionMap(Text(m, "name"));
                foreach (JsonElement a in m.GetProperty("actions").EnumerateArray())
                {
                    Enum.TryParse(Text(a, "type"), out InputActionType type);
                    map.AddAction(Text(a, "name"), type);
                }
                foreach (JsonElement b in m.GetProperty("bindings").EnumerateArray())
                {
                    map.FindAction(Text(b, "action"))?.bindingList.Add(new InputBinding
                    {
                        name = Text(b, "name"),
                        path = Text(b, "path"),
                        isComposite = b.TryGetProperty("isComposite", out JsonElement c) && c.GetBoolean(),
                        isPartOfComposite = b.TryGetProperty("isPartOfComposite", out JsonElement p) && p.GetBoolean()
                    });
                }
                result.Add(map);
            }
            return result;
        }

        private static string Text(JsonElement element, string property) => element.TryGetProperty(property, out JsonElement value) ? value.GetString() : null;
    }

    public partial class InputActionReference : ScriptableObject
    {
        public InputAction action { get; private set; }

        public static InputActionReference Create(InputAction action)
        {
            InputActionReference reference = CreateInstance<InputActionReference>();
            reference.action = action;
            return reference;
        }
    }
}
