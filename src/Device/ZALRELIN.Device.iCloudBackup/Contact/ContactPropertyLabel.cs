/*
 * Describes one label a contact property can carry: an id, an internal label name, a display name,
 * the property type it belongs to and its kind. All values are fixed at construction. Name and
 * ToString return the display name, while LabelName holds the name used for matching.
 */
namespace ZALRELIN.Device.iCloudBackup
{
    internal class ContactPropertyLabel : IContactPropertyLabel
    {
        private int id;
        private string dispName;
        private string labelName;
        private PropertyLabelType labelType;
        private PropertyLabelKind kind;

        public ContactPropertyLabel(int id, string labelName, string dispName, PropertyLabelType labelType, PropertyLabelKind kind)
        {
            this.id = id;
            this.labelName = labelName;
            this.dispName = dispName;
            this.labelType = labelType;
            this.kind = kind;
        }
        public override string ToString()
        {
            return dispName;
        }

        #region IContactPropertyLabel メンバー

        public int Id
        {
            get { return id; }
        }

        public string Name
        {
            get { return dispName; }
        }

        public string LabelName
        {
            get { return labelName; }
        }

        public PropertyLabelType LabelType
        {
            get { return labelType; }
        }

        public PropertyLabelKind Kind
        {
            get { return kind; }
        }
        #endregion
    }
}
