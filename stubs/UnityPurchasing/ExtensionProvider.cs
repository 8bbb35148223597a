// Stand-in for Unity IAP's extension provider (UnityEngine.Purchasing.IExtensionProvider).
namespace UnityEngine.Purchasing
{
    internal class ExtensionProvider : IExtensionProvider
    {
        private readonly AppleExtensions _appleExtensions = new AppleExtensions();

        public T GetExtension<T>()
        {
            object extension = _appleExtensions;
            return extension is T ? (T)extension : default(T);
        }
    }
}
