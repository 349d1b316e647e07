using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.iCloudBackup
{
    enum PropertyLabelId
    {
        Unknown = 0,
        Other = 0,
        Home = 1,
        Work = 2,
        Mobile = 3,
        Main = 4,
        HomeFax = 5,
        WorkFax = 6,
        OtherFax = 7,
        Pager = 8,
        HomePage = 9,
        Anniversary = 10,
        AssistantPhone = 13,
        Radio = 14
    }

    static class PropertyLabelMapping
    {
        private static Dictionary<string, PropertyLabelId> idByDBKey = new Dictionary<string, PropertyLabelId>();

        static PropertyLabelMapping()
        {
            idByDBKey.Add("Other", PropertyLabelId.Other);
            idByDBKey.Add("Home", PropertyLabelId.Home);
            idByDBKey.Add("Work", PropertyLabelId.Work);
            idByDBKey.Add("Mobile", PropertyLabelId.Mobile);
            idByDBKey.Add("Main", PropertyLabelId.Main);
            idByDBKey.Add("HomeFAX", PropertyLabelId.HomeFax);
            idByDBKey.Add("WorkFAX", PropertyLabelId.WorkFax);
            idByDBKey.Add("OtherFAX", PropertyLabelId.OtherFax);
            idByDBKey.Add("Pager", PropertyLabelId.Pager);
            idByDBKey.Add("HomePage", PropertyLabelId.HomePage);
            idByDBKey.Add("Anniversary", PropertyLabelId.Anniversary);
            idByDBKey.Add("AssistantPhone", PropertyLabelId.AssistantPhone);
            idByDBKey.Add("Radio", PropertyLabelId.Radio);
        }

        /// <summary>
        /// Gets the label id of an address-book label key (the text between _$!&lt; and &gt;!$_).
        /// </summary>
        public static PropertyLabelId DBGetLabelId(string key)
        {
            PropertyLabelId id;
            if (idByDBKey.TryGetValue(key, out id))
            {
                return id;
            }
            return PropertyLabelId.Unknown;
        }
    }
}
