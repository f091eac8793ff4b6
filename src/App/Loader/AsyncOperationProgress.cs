using UnityEngine;

namespace BRIBEVEL.Kart.App.Loader
{
    /// <summary>
    /// Reports an engine operation's own progress under a name.
    /// </summary>
    public class AsyncOperationProgress : ILoadProgress
    {
        private readonly AsyncOperation operation;

        public string LoadName { get; }
        public float LoadProgress => operation.progress;

        public AsyncOperationProgress(string name, AsyncOperation operation)
        {
            LoadName = name;
            this.operation = operation;
        }
    }
}
