using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Resources;
using Guard;
using Prisarix.Common.StringFormatUtils;

namespace Galmeria.ServerUtils.Resources;
[GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
[DebuggerNonUserCode]
public class Strings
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
                resourceMan = new ResourceManager("Galmeria.ServerUtils.Resources.Strings", typeof(Strings).Assembly);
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
    public static string CantInsertComponentInstance(object error)
    {
        ThrowIf.Argument.IsNull(error);
        string formatValue = ResourceManager.GetString("CantInsertComponentInstance", resourceCulture);
        if(formatValue is null)
        {
            throw new NullReferenceException("Resource string CantInsertComponentInstance is null");
        }
        var dictionary = new Dictionary<string, int>() { { "error", 0 } };
        return string.Format(StringFormatUtils.ReplaceNamedArgumentsByDigits(formatValue, dictionary), error);
    }
    public static string CouldntFindTheDirectory(object directoryPath)
    {
        ThrowIf.Argument.IsNull(directoryPath);
        string formatValue = ResourceManager.GetString("CouldntFindTheDirectory", resourceCulture);
        if(formatValue is null)
        {
            throw new NullReferenceException("Resource string CouldntFindTheDirectory is null");
        }
        var dictionary = new Dictionary<string, int>() { { "directoryPath", 0 } };
        return string.Format(StringFormatUtils.ReplaceNamedArgumentsByDigits(formatValue, dictionary), directoryPath);
    }
    public static string CouldntFindTheRepository(object repositoryPath)
    {
        ThrowIf.Argument.IsNull(repositoryPath);
        string formatValue = ResourceManager.GetString("CouldntFindTheRepository", resourceCulture);
        if(formatValue is null)
        {
            throw new NullReferenceException("Resource string CouldntFindTheRepository is null");
        }
        var dictionary = new Dictionary<string, int>() { { "repositoryPath", 0 } };
        return string.Format(StringFormatUtils.ReplaceNamedArgumentsByDigits(formatValue, dictionary), repositoryPath);
    }
    public static string TheProjectVersionIsNotSupportedInThisVersionOfTheProgram
    {
        get
        {
            string value = ResourceManager.GetString("TheProjectVersionIsNotSupportedInThisVersionOfTheProgram", resourceCulture);
            if(value is null)
            {
                throw new NullReferenceException("Resource string TheProjectVersionIsNotSupportedInThisVersionOfTheProgram is null");
            }
            return value;
        }
    }
    public static string CloningFailed(object error)
    {
        ThrowIf.Argument.IsNull(error);
        string formatValue = ResourceManager.GetString("CloningFailed", resourceCulture);
        if(formatValue is null)
        {
            throw new NullReferenceException("Resource string CloningFailed is null");
        }
        var dictionary = new Dictionary<string, int>() { { "error", 0 } };
        return string.Format(StringFormatUtils.ReplaceNamedArgumentsByDigits(formatValue, dictionary), error);
    }
    public static string ObjectCanNotBeClonedToTemplateProduct(object typeName)
    {
        ThrowIf.Argument.IsNull(typeName);
        string formatValue = ResourceManager.GetString("ObjectCanNotBeClonedToTemplateProduct", resourceCulture);
        if(formatValue is null)
        {
            throw new NullReferenceException("Resource string ObjectCanNotBeClonedToTemplateProduct is null");
        }
        var dictionary = new Dictionary<string, int>() { { "typeName", 0 } };
        return string.Format(StringFormatUtils.ReplaceNamedArgumentsByDigits(formatValue, dictionary), typeName);
    }
    public static string BoundInstanceIsNotAvailable(object blanketTypeName)
    {
        ThrowIf.Argument.IsNull(blanketTypeName);
        string formatValue = ResourceManager.GetString("BoundInstanceIsNotAvailable", resourceCulture);
        if(formatValue is null)
        {
            throw new NullReferenceException("Resource string BoundInstanceIsNotAvailable is null");
        }
        var dictionary = new Dictionary<string, int>() { { "blanketTypeName", 0 } };
        return string.Format(StringFormatUtils.ReplaceNamedArgumentsByDigits(formatValue, dictionary), blanketTypeName);
    }
    public static string BoundInstanceIsNotCloned(object optionName)
    {
        ThrowIf.Argument.IsNull(optionName);
        string formatValue = ResourceManager.GetString("BoundInstanceIsNotCloned", resourceCulture);
        if(formatValue is null)
        {
            throw new NullReferenceException("Resource string BoundInstanceIsNotCloned is null");
        }
        var dictionary = new Dictionary<string, int>() { { "optionName", 0 } };
        return string.Format(StringFormatUtils.ReplaceNamedArgumentsByDigits(formatValue, dictionary), optionName);
    }
    public static string ViewInfoIsNotAvailable(object optionName)
    {
        ThrowIf.Argument.IsNull(optionName);
        string formatValue = ResourceManager.GetString("ViewInfoIsNotAvailable", resourceCulture);
        if(formatValue is null)
        {
            throw new NullReferenceException("Resource string ViewInfoIsNotAvailable is null");
        }
        var dictionary = new Dictionary<string, int>() { { "optionName", 0 } };
        return string.Format(StringFormatUtils.ReplaceNamedArgumentsByDigits(formatValue, dictionary), optionName);
    }
    public static string SingleFamilyIsNotCloned(object familyName)
    {
        ThrowIf.Argument.IsNull(familyName);
        string formatValue = ResourceManager.GetString("SingleFamilyIsNotCloned", resourceCulture);
        if(formatValue is null)
        {
            throw new NullReferenceException("Resource string SingleFamilyIsNotCloned is null");
        }
        var dictionary = new Dictionary<string, int>() { { "familyName", 0 } };
        return string.Format(StringFormatUtils.ReplaceNamedArgumentsByDigits(formatValue, dictionary), familyName);
    }
    public static string ProductInstanceDependentTransformationWasResetAndSetToConstantValue(object instanceName)
    {
        ThrowIf.Argument.IsNull(instanceName);
        string formatValue = ResourceManager.GetString("ProductInstanceDependentTransformationWasResetAndSetToConstantValue", resourceCulture);
        if(formatValue is null)
        {
            throw new NullReferenceException("Resource string ProductInstanceDependentTransformationWasResetAndSetToConstantValue is null");
        }
        var dictionary = new Dictionary<string, int>() { { "instanceName", 0 } };
        return string.Format(StringFormatUtils.ReplaceNamedArgumentsByDigits(formatValue, dictionary), instanceName);
    }
    public static string FamilyDependentTransformationWasResetAndSetToConstantValue(object familyName)
    {
        ThrowIf.Argument.IsNull(familyName);
        string formatValue = ResourceManager.GetString("FamilyDependentTransformationWasResetAndSetToConstantValue", resourceCulture);
        if(formatValue is null)
        {
            throw new NullReferenceException("Resource string FamilyDependentTransformationWasResetAndSetToConstantValue is null");
        }
        var dictionary = new Dictionary<string, int>() { { "familyName", 0 } };
        return string.Format(StringFormatUtils.ReplaceNamedArgumentsByDigits(formatValue, dictionary), familyName);
    }
    public static string ViewFamilyCannotBeClonedToAnotherView(object optionName)
    {
        ThrowIf.Argument.IsNull(optionName);
        string formatValue = ResourceManager.GetString("ViewFamilyCannotBeClonedToAnotherView", resourceCulture);
        if(formatValue is null)
        {
            throw new NullReferenceException("Resource string ViewFamilyCannotBeClonedToAnotherView is null");
        }
        var dictionary = new Dictionary<string, int>() { { "optionName", 0 } };
        return string.Format(StringFormatUtils.ReplaceNamedArgumentsByDigits(formatValue, dictionary), optionName);
    }
    internal Strings()
    {
    }
}
