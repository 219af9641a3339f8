// Stand-in for Unity Addressables: no asset bundles; a load answers on the next frame with a blank placeholder of the
// asked art type, named after the last part of the key (nothing for other types).
using System;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID = "";
        public AssetReference() { }
        public AssetReference(string guid) { m_AssetGUID = guid; }
        public string AssetGUID => m_AssetGUID;
    }

    public static class Addressables
    {
        public static AsyncOperationHandle<T> LoadAssetAsync<T>(object key)
        {
            var name = key is AssetReference r ? r.AssetGUID : key?.ToString() ?? "";
            var handle = new AsyncOperationHandle<T>(new AsyncOperationHandle<T>.Op());
            object asset = Resources.artTypes.Contains(typeof(T)) ? Activator.CreateInstance(typeof(T), true) : null;
            if (asset is Object o) o.name = System.IO.Path.GetFileName(name);
            StandIn.Context.Post(_ => handle.op.Finish(asset == null ? default : (T)asset), null);
            return handle;
        }
        /// <summary>
        /// Both Release overloads ignore their argument in this stub; in Addressables, releasing
        /// lowers the reference count of the handle or asset and unloads the asset when that count
        /// reaches zero.
        /// </summary>
        public static void Release<T>(AsyncOperationHandle<T> handle) { }
        public static void Release<T>(T obj) { }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    public struct AsyncOperationHandle<T>
    {
        internal sealed class Op
        {
            public T result; public bool done; public AsyncOperationStatus status;
            public event Action<AsyncOperationHandle<T>> completed;
            public void Finish(T value)
            {
                result = value; done = true; status = value != null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
                completed?.Invoke(new AsyncOperationHandle<T>(this));
            }
        }
        internal readonly Op op;
        internal AsyncOperationHandle(Op op) { this.op = op; }
        public T Result => op.result;
        public bool IsDone => op.done;
        public AsyncOperationStatus Status => op.status;
        public bool IsValid() => op != null;
        public event Action<AsyncOperationHandle<T>> Completed
        {
            add { if (op.done) value(this); else op.completed += value; }
            remove { op.completed -= value; }
        }
    }
}
