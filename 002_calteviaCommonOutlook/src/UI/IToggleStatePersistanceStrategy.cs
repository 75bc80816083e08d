/*
 * Contract for storing, reading and removing an on/off state per item, with a caller-supplied
 * default when reading.
 */
namespace caltevia.Common.Outlook.UI
{
    public interface IToggleStatePersistanceStrategy
    {
        void PersistToggleState(object item, bool state);
        bool GetPersistedToggleState(object item, bool defaultValue);
        void RemoveToggleState(object item);
    }
}
