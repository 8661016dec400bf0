/*
 * Base for the sources of one action map: each Create method stamps a new Key, Axis or Vector2
 * source with names and records it for InputModuleBase.CreateInputGroup to register.
 */
using System.Collections.Generic;

namespace alviRa.Unity.Modules.Input
{
    /// <summary> 同类别输入组件 </summary>
    public abstract class InputGroup
    {
        /// <summary> 所属Map名称 </summary>
        public string mapName { get; internal set; }

        /// <summary>
        /// Only entries present when CreateInputGroup runs get copied to the module and bound;
        /// later ones stay unbound.
        /// </summary>
        internal readonly List<InputActionSource> inputActionSourceList = new List<InputActionSource>();

        /// <summary> 创建Key型的输入行为 </summary>
        protected InputActionKey CreateInputActionKey(string actionName) =>
            HandleInputActionSource(actionName, new InputActionKey());

        /// <summary> 创建Axis型的输入行为 </summary>
        protected InputActionAxis CreateInputActionAxis(string actionName) =>
            HandleInputActionSource(actionName, new InputActionAxis());
        
        /// <summary> 创建Vector2型的输入行为 </summary>
        protected InputActionVector2 CreateInputActionVector2(string actionName) =>
            HandleInputActionSource(actionName, new InputActionVector2());

        private T HandleInputActionSource<T>(string actionName, T inputAction) where T : InputActionSource
        {
            // During construction mapName is still null; CreateInputGroup overwrites it
            // afterwards.
            inputAction.mapName = mapName;
            inputAction.actionName = actionName;
            inputActionSourceList.Add(inputAction);

            return inputAction;
        }
    }
}
