using System;

using System.ComponentModel;
using System.Xml.Serialization;
using ZALRELIN.Device;


namespace A
{
    /// <summary>
    /// 对象信息
    /// </summary>
    class HYB : NKQ
    {
        public string I;

        [DefaultValue(typeof(DateTime), "")]
        public DateTime Z = DateTime.MinValue;

        public MediaType pn;

        public long po;

        /// <summary>
        /// 创建时间
        /// </summary>
        [DefaultValue(typeof(DateTime), "")]
        public DateTime pp;

        public QNP pq;

        [XmlIgnore]
        public BNP pr;

        public HYB()
            : base()
        {

        }
    }
}
