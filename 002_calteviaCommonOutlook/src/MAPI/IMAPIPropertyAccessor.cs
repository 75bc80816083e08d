namespace caltevia.Common.MAPI
{
    /// <summary>
    /// Reads, writes and deletes the raw values of MAPI properties on one object.
    /// </summary>
    public interface IMAPIPropertyAccessor
    {
        object GetValue(IPropertyDescription propertyDescription);
        void SetValue(IPropertyDescription propertyDescription, object value);
        bool TryDeleteProperty(IPropertyDescription propertyDescription);
    }
}
