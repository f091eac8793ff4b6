using UnityEngine;

namespace BRIBEVEL.Modules
{
    /// <summary>
    /// Base of the modules' settings assets. Each asset sits in Resources under its type's name.
    /// </summary>
    public abstract class ModuleData : ScriptableObject
    {
        /// <summary>
        /// The part of the settings a module treats as its config; none by default.
        /// </summary>
        protected virtual object configObject => null;

        protected static T Load<T>() where T : ModuleData
        {
            return Resources.Load<T>(typeof(T).Name);
        }
    }
}
