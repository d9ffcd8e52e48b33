using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using Prisarix.Common.StringFormatUtils;

namespace Galmeria.Repeater.Resources;

[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
public class Strings
{
    private static ResourceManager resourceMan;

    private static CultureInfo resourceCulture;

    internal Strings()
    {
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static ResourceManager ResourceManager
    {
        get
        {
            if (resourceMan == null)
            {
                resourceMan = new ResourceManager("Galmeria.Repeater.Resources.Strings", typeof(Strings).Assembly);
            }

            return resourceMan;
        }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static CultureInfo Culture
    {
        get => resourceCulture;
        set => resourceCulture = value;
    }

    public static string RepeaterProductName(object repeatingComponent)
    {
        Guard.ThrowIf.Argument.IsNull(repeatingComponent);


        var format = ResourceManager.GetString(nameof(RepeaterProductName), resourceCulture)
                     ?? throw new NullReferenceException($"Resource string {nameof(RepeaterProductName)} is null");

        var substitutedFormat = StringFormatUtils.ReplaceNamedArgumentsByDigits(format, new Dictionary<string, int>
        {
            { nameof(repeatingComponent), 0 }
        });

        return string.Format(substitutedFormat, repeatingComponent);
    }

    public static string RepeaterProductNameWithNumber(object repeaterNum, object repeatingComponent)
    {
        Guard.ThrowIf.Argument.IsNull(repeaterNum);
        Guard.ThrowIf.Argument.IsNull(repeatingComponent);


        var format = ResourceManager.GetString(nameof(RepeaterProductNameWithNumber), resourceCulture)
                     ?? throw new NullReferenceException($"Resource string {nameof(RepeaterProductNameWithNumber)} is null");

        var substitutedFormat = StringFormatUtils.ReplaceNamedArgumentsByDigits(format, new Dictionary<string, int>
        {
            { nameof(repeaterNum), 0 },
            { nameof(repeatingComponent), 1 }
        });

        return string.Format(substitutedFormat, repeaterNum, repeatingComponent);
    }

    public static string CantFindTrimPropertyWhichStartsWith(object prefix)
    {
        Guard.ThrowIf.Argument.IsNull(prefix);


        var format = ResourceManager.GetString(nameof(CantFindTrimPropertyWhichStartsWith), resourceCulture)
                     ?? throw new NullReferenceException($"Resource string {nameof(CantFindTrimPropertyWhichStartsWith)} is null");

        var substitutedFormat = StringFormatUtils.ReplaceNamedArgumentsByDigits(format, new Dictionary<string, int>
        {
            { nameof(prefix), 0 }
        });

        return string.Format(substitutedFormat, prefix);
    }
}
