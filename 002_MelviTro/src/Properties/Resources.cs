using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;

namespace MelviTro.Properties
{
  [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
  [DebuggerNonUserCode]
  internal class Resources
  {
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;

    internal Resources()
    {
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static ResourceManager ResourceManager
    {
      get
      {
        if (object.ReferenceEquals((object) MelviTro.Properties.Resources.resourceMan, (object) null))
          MelviTro.Properties.Resources.resourceMan = new ResourceManager("MelviTro.Properties.Resources", typeof (MelviTro.Properties.Resources).Assembly);
        return MelviTro.Properties.Resources.resourceMan;
      }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static CultureInfo Culture
    {
      get
      {
        return MelviTro.Properties.Resources.resourceCulture;
      }
      set
      {
        MelviTro.Properties.Resources.resourceCulture = value;
      }
    }
  }
}
