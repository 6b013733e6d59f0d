using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
[DebuggerNonUserCode]
internal sealed class ResourceHelper
{
    private static ResourceManager resourceManager;
    private static CultureInfo resourceCulture;

    internal static ResourceManager GetResourceManager()
    {
        if (ReferenceEquals(resourceManager, null))
        {
            resourceManager = new ResourceManager(StringResources.a(-896223307), typeof(ResourceHelper).Assembly);
        }

        return resourceManager;
    }

    internal static CultureInfo GetResourceCulture()
    {
        return resourceCulture;
    }

    internal static void SetResourceCulture(CultureInfo culture)
    {
        resourceCulture = culture;
    }
}
