using Microsoft.Office.Interop.Outlook;

namespace caltevia.Common.Outlook.AddressEntries
{
    /// <summary>
    /// Describes the possible address entry object types
    /// </summary>
    public enum AddressEntryObjectType
    {
        /// <summary>
        /// The address entry is of undetermined object type
        /// </summary>
        Unknown = -1,
        /// <summary>
        /// The address entry is of default object type
        /// </summary>
        Default = 0,
        /// <summary>
        /// The address entry is a distribution list
        /// </summary>
        DistributionList = 1,
        /// <summary>
        /// The address entry is a dynamic distribution list
        /// </summary>
        DynamicDistributionList = 3,
        /// <summary>
        /// The address entry is a room resource
        /// </summary>
        RoomResource = 7,
        /// <summary>
        /// The address entry is an equipment resource
        /// </summary>
        Equipment = 8,
        /// <summary>
        /// The address entry is a security distribution list
        /// </summary>
        SecurityDistributionList = 9
    }
}
