using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using Guard;
using Prisarix.Common.StringFormatUtils;

namespace Galmeria.RepositoryCommands.VCS.Handlers.Resources;
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
internal class Strings
{
    private static ResourceManager resourceMan;
    private static CultureInfo resourceCulture;
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static ResourceManager ResourceManager
    {
        get
        {
            if (resourceMan == null)
            {
                resourceMan = new ResourceManager("Galmeria.RepositoryCommands.VCS.Handlers.Resources.Strings", typeof(Strings).Assembly);
            }
            return resourceMan;
        }
    }
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public static CultureInfo Culture
    {
        get
        {
            return resourceCulture;
        }
        set
        {
            resourceCulture = value;
        }
    }
    public static string BranchesWithNameAlreadyExistsOnTheRemoteServer_RenameYourBranch(object branchNames)
    {
        ThrowIf.Argument.IsNull(branchNames);
        string formatValue = ResourceManager.GetString("BranchesWithNameAlreadyExistsOnTheRemoteServer_RenameYourBranch", resourceCulture);
        if(formatValue is null)
        {
            throw new NullReferenceException("Resource string BranchesWithNameAlreadyExistsOnTheRemoteServer_RenameYourBranch is null");
        }
        var dictionary = new Dictionary<string, int>() { { "branchNames", 0 } };
        return string.Format(StringFormatUtils.ReplaceNamedArgumentsByDigits(formatValue, dictionary), branchNames);
    }
    public static string CanNotStrip(object reason)
    {
        ThrowIf.Argument.IsNull(reason);
        string formatValue = ResourceManager.GetString("CanNotStrip", resourceCulture);
        if(formatValue is null)
        {
            throw new NullReferenceException("Resource string CanNotStrip is null");
        }
        var dictionary = new Dictionary<string, int>() { { "reason", 0 } };
        return string.Format(StringFormatUtils.ReplaceNamedArgumentsByDigits(formatValue, dictionary), reason);
    }
    public static string HasUncommitedChangesStripError
    {
        get
        {
            string value = ResourceManager.GetString("HasUncommitedChangesStripError", resourceCulture);
            if(value is null)
            {
                throw new NullReferenceException("Resource string HasUncommitedChangesStripError is null");
            }
            return value;
        }
    }
    public static string IncompatibleRepositoryVersion
    {
        get
        {
            string value = ResourceManager.GetString("IncompatibleRepositoryVersion", resourceCulture);
            if(value is null)
            {
                throw new NullReferenceException("Resource string IncompatibleRepositoryVersion is null");
            }
            return value;
        }
    }
    public static string NonlocalCommitStripError
    {
        get
        {
            string value = ResourceManager.GetString("NonlocalCommitStripError", resourceCulture);
            if(value is null)
            {
                throw new NullReferenceException("Resource string NonlocalCommitStripError is null");
            }
            return value;
        }
    }
}
