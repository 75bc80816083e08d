namespace caltevia.Common.MAPI
{
    /// <summary>
    /// Names one MAPI property. Namespace is the schema name handed to Outlook's PropertyAccessor.
    /// </summary>
    public interface IPropertyDescription
    {
        string Namespace { get; }
    }
}
