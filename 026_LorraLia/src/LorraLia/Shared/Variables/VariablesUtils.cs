/*
 * Helpers for default variable names: a name counts as default when it begins with "Do.", and both
 * conversions return their input unchanged.
 */
namespace LorraLia.Shared.Variables;

public static class VariablesUtils
{
    public static string DefaultVariableNameToPropertyPath(string variableName)
    {
        return variableName;
    }
    
    public static bool IsDefaultVariableName(string variableName)
    {
        return variableName.StartsWith("Do.");
    }
    
    public static string PropertyPathToDefaultVariableName(string propertyPath)
    {
        return propertyPath;
    }
}
