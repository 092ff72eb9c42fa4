// Part of the CoDIA stand-in: a device object's image value (an image named by resource namespace and id), as the
// PrintControl reads its button image through its plug-in's subscription.
using global::System;
using CoDIA.Infrastructure.Localization;

namespace CoDIA.Infrastructure.Localization
{
    [Serializable]
    public class LocalizedImage
    {
        public LocalizedImage(string resourceNamespace, string id) { ResourceNamespace = resourceNamespace; Id = id; }
        public string ResourceNamespace { get; private set; }
        public string Id { get; private set; }
        public override string ToString() { return ResourceNamespace + "/" + Id; }
    }
}

namespace CoDIA.BasicDataTypes
{
    [Serializable] public class LocalizedImageValue : CoDIAValue<LocalizedImage> { public LocalizedImageValue(LocalizedImage value) : base(value) { } }
}
