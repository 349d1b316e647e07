/*
 * Keeps the catalog of contact property labels and looks them up by id, name, type and kind. The
 * constructor seeds built-in labels grouped by property type, each with display text from GetText.
 * The same id recurs across types, for example Home is 1 for phones, e-mail, web, addresses and
 * others, so an id alone does not pick out a label. Every lookup scans in insertion order and
 * returns the first match. CheckAdd appends a Special label under PropertyLabelType.All when no
 * matching Special label exists yet.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.iCloudBackup
{
    internal class ContactPropertyLabelList : List<IContactPropertyLabel>, IContactPropertyLabelList
    {
        /// <summary>
        /// Seeding order is the order GetLabels returns and the order the Find methods check. For
        /// phones, Mobile (id 3) therefore comes before Work (id 2).
        /// </summary>
        public ContactPropertyLabelList()
        {
            //電話番号
            Add(1, "Home", WUL.Localization.ML.GetText("INF_Home", "Home"), PropertyLabelType.Phones);
            Add(3, "Mobile", WUL.Localization.ML.GetText("INF_Mobile", "Mobile"), PropertyLabelType.Phones);
            Add(2, "Work", WUL.Localization.ML.GetText("INF_Work", "Work"), PropertyLabelType.Phones);
            Add(6, "Work Fax", WUL.Localization.ML.GetText("INF_WorkFax", "Work Fax"), PropertyLabelType.Phones);
            Add(5, "Home Fax", WUL.Localization.ML.GetText("INF_HomeFax", "Home Fax"), PropertyLabelType.Phones);
            Add(7, "Other Fax", WUL.Localization.ML.GetText("INF_OtherFax", "Other Fax"), PropertyLabelType.Phones);
            Add(8, "Pager", WUL.Localization.ML.GetText("INF_Pager", "Pager"), PropertyLabelType.Phones);
            Add(0, "Other", WUL.Localization.ML.GetText("INF_Other", "Other"), PropertyLabelType.Phones);
            Add(4, "Main", WUL.Localization.ML.GetText("INF_Main", "Main"), PropertyLabelType.Phones);
            // These three phone labels are Special, unlike the Normal ones above, which is the
            // kind that CheckAdd and the name form of Find(string, PropertyLabelType) search.
            Add(12, "iPhone", WUL.Localization.ML.GetText("INF_iPhone", "iPhone"), PropertyLabelType.Phones, PropertyLabelKind.Special);
            Add(14, "Radio", WUL.Localization.ML.GetText("INF_Radio", "Radio"), PropertyLabelType.Phones, PropertyLabelKind.Special);
            Add(13, "AssistantPhone", WUL.Localization.ML.GetText("INF_AssistantPhone", "AssistantPhone"), PropertyLabelType.Phones, PropertyLabelKind.Special);
            //E-mail
            Add(1, "Home", WUL.Localization.ML.GetText("INF_Home", "Home"), PropertyLabelType.Emails);
            Add(2, "Work", WUL.Localization.ML.GetText("INF_Work", "Work"), PropertyLabelType.Emails);
            Add(0, "Other", WUL.Localization.ML.GetText("INF_Other", "Other"), PropertyLabelType.Emails);
            //Web
            Add(1, "Home", WUL.Localization.ML.GetText("INF_Home", "Home"), PropertyLabelType.Web);
            Add(2, "Work", WUL.Localization.ML.GetText("INF_Work", "Work"), PropertyLabelType.Web);
            Add(9, "Home Page", WUL.Localization.ML.GetText("INF_HomePage", "Home Page"), PropertyLabelType.Web);
            Add(0, "Other", WUL.Localization.ML.GetText("INF_Other", "Other"), PropertyLabelType.Web);
            //日付
            Add(10, "Anniversary", WUL.Localization.ML.GetText("INF_Anniversary", "Anniversary"), PropertyLabelType.Dates);
            Add(11, "Birthday", WUL.Localization.ML.GetText("INF_Birthday", "Birthday"), PropertyLabelType.Dates);
            Add(0, "Other", WUL.Localization.ML.GetText("INF_Other", "Other"), PropertyLabelType.Dates);
            //住所
            Add(1, "Home", WUL.Localization.ML.GetText("INF_Home", "Home"), PropertyLabelType.Addresses);
            Add(2, "Work", WUL.Localization.ML.GetText("INF_Work", "Work"), PropertyLabelType.Addresses);
            Add(0, "Other", WUL.Localization.ML.GetText("INF_Other", "Other"), PropertyLabelType.Addresses);
            //IM
            Add(1, "Home", WUL.Localization.ML.GetText("INF_Home", "Home"), PropertyLabelType.Others);
            Add(2, "Work", WUL.Localization.ML.GetText("INF_Work", "Work"), PropertyLabelType.Others);
            Add(0, "Other", WUL.Localization.ML.GetText("INF_Other", "Other"), PropertyLabelType.Others);
            Add(25, "IM", WUL.Localization.ML.GetText("INF_IM", "IM"), PropertyLabelType.Others);
            Add(15, "AIM", WUL.Localization.ML.GetText("INF_AIM", "AIM"), PropertyLabelType.Others);
            Add(16, "MSN", WUL.Localization.ML.GetText("INF_MSN", "MSN Messenger"), PropertyLabelType.Others);
            Add(17, "Yahoo", WUL.Localization.ML.GetText("INF_Yahoo", "Yahoo Messenger"), PropertyLabelType.Others);
            Add(18, "ICQ", WUL.Localization.ML.GetText("INF_ICQ", "ICQ"), PropertyLabelType.Others);
            Add(19, "Jabber", WUL.Localization.ML.GetText("INF_Jabber", "Jabber"), PropertyLabelType.Others);
            Add(20, "QQ", WUL.Localization.ML.GetText("INF_QQ", "QQ"), PropertyLabelType.Others);
            Add(22, "Google Talk", WUL.Localization.ML.GetText("INF_GoogleTalk", "Google Talk"), PropertyLabelType.Others);
            Add(23, "Facebook Messenger", WUL.Localization.ML.GetText("INF_Facebook", "Facebook Messenger"), PropertyLabelType.Others);
            Add(21, "Skype", WUL.Localization.ML.GetText("INF_Skype", "Skype"), PropertyLabelType.Others);
            Add(24, "Gadu-Gadu", WUL.Localization.ML.GetText("INF_Gadu", "Gadu-Gadu"), PropertyLabelType.Others);
            // Organizations gets only a Work label, using id 2 as Work does for the other types.
            Add(2, "Work", WUL.Localization.ML.GetText("INF_Work", "Work"), PropertyLabelType.Organizations);
        }

        /// <summary>
        /// Builds the label, appends it and returns the concrete object. No check stops a duplicate
        /// id or name from being appended.
        /// </summary>
        public ContactPropertyLabel Add(int id, string labelName, string dispName, PropertyLabelType labelType, PropertyLabelKind kind)
        {
            ContactPropertyLabel data = new ContactPropertyLabel(id, labelName, dispName, labelType, kind);
            Add(data);
            return data;
        }
        /// <summary>
        /// The explicit interface form forwards to the public overload, so both forms return the
        /// same new instance.
        /// </summary>
        IContactPropertyLabel IContactPropertyLabelList.Add(int id, string labelName, string dispName, PropertyLabelType labelType, PropertyLabelKind kind)
        {
            return Add(id, labelName, dispName, labelType, kind);
        }

        public ContactPropertyLabel Add(int id, string labelName, string dispName, PropertyLabelType labelType)
        {
            return Add(id, labelName, dispName, labelType, PropertyLabelKind.Normal);
        }

        /// <summary>
        /// Type and kind are tested as bit masks, so a label passes when it shares any bit with the
        /// request. The name is compared case-insensitively against LabelName, not the display
        /// name.
        /// </summary>
        public IContactPropertyLabel Find(string name, PropertyLabelType type, PropertyLabelKind kind)
        {
            foreach (IContactPropertyLabel label in this)
            {
                if (((label.LabelType & type) != PropertyLabelType.None) && ((label.Kind & kind) != PropertyLabelKind.None) && (String.Compare(name, label.LabelName, true) == 0))
                {
                    return label;
                }
            }
            return null;
        }


        public IContactPropertyLabel CheckAdd(string idName)
        {
            return CheckAdd(idName, PropertyLabelType.All);
        }
        /// <summary>
        /// Only non-empty, non-numeric text can create or return a label; numbers and empty input
        /// give null. A failed TryParse leaves val at 0, so a new label gets id 0. For example, the
        /// first CheckAdd("Custom") appends (0, "Custom", "Custom", All, Special).
        /// </summary>
        public IContactPropertyLabel CheckAdd(string idName, PropertyLabelType labelType)
        {
            int val = 0;
            if (!String.IsNullOrEmpty(idName) && !Int32.TryParse(idName, out val))
            {
                IContactPropertyLabel label = Find(idName, PropertyLabelType.All, PropertyLabelKind.Special);
                if (label == null)
                {
                    label = Add(val, idName, idName, PropertyLabelType.All, PropertyLabelKind.Special);
                }
                return label;
            }
            return null;
        }

        /// <summary>
        /// Works like the string form on record.label but skips the numeric test. A label such as
        /// "3" is therefore also added as a Special label with id 0, and a null or empty label
        /// gives null.
        /// </summary>
        public IContactPropertyLabel CheckAdd(ContactRecord.NormalPropertyRecord record, PropertyLabelType labelType)
        {
            int val = 0;
            if (!String.IsNullOrEmpty(record.label))
            {
                IContactPropertyLabel label = Find(record.label, PropertyLabelType.All, PropertyLabelKind.Special);
                if (label == null)
                {
                    label = Add(val, record.label, record.label, PropertyLabelType.All, PropertyLabelKind.Special);
                }
                return label;
            }
            return null;
        }

        /// <summary>
        /// Both id and type must be exactly equal, so a label stored under All is found only when
        /// All is asked for. For example, Find(3, Phones) returns the seeded Mobile label.
        /// </summary>
        public IContactPropertyLabel Find(int id, PropertyLabelType type)
        {
            foreach (IContactPropertyLabel label in this)
            {
                if (label.Id == id && label.LabelType == type)
                {
                    return label;
                }
            }
            return null;
        }
        /// <summary>
        /// Numeric text is taken as an id for the given type, so Find("3", Phones) gives Mobile.
        /// Any other text is matched by name only among Special labels, with the type test set to
        /// All.
        /// </summary>
        public IContactPropertyLabel Find(string idName, PropertyLabelType type)
        {
            int id;
            if (Int32.TryParse(idName, out id))
            {
                return Find(id, type);
            }
            else
            {
                return Find(idName, PropertyLabelType.All, PropertyLabelKind.Special);
            }
        }

        /// <summary>
        /// Returns the display name of the first label with the same id and exact type, or an empty
        /// string when none matches.
        /// </summary>
        public string GetLabelName(int id, PropertyLabelType type)
        {
            foreach (IContactPropertyLabel label in this)
            {
                if (label.Id == id && label.LabelType == type)
                {
                    return label.Name;
                }
            }
            return String.Empty;
        }
        /// <summary>
        /// Collects, in seeding order, every label whose type shares any bit with the request. For
        /// Phones this includes the seeded phone labels.
        /// </summary>
        public IContactPropertyLabel[] GetLabels(PropertyLabelType type)
        {
            List<IContactPropertyLabel> list = new List<IContactPropertyLabel>();
            foreach (IContactPropertyLabel label in this)
            {
                if ((label.LabelType & type) != PropertyLabelType.None)
                {
                    list.Add(label);
                }
            }
            return list.ToArray();
        }
    }
}
