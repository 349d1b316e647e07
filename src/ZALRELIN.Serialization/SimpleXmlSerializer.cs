using System;
using System.Globalization;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace ZALRELIN.Serialization
{
    /// <summary>
    /// Fills the public fields of any class (internal ones too, which XmlSerializer refuses) from an element:
    /// a field reads the child element or attribute of its [XmlElement] name or its own name;
    /// an array field reads every such child element.
    /// </summary>
    public class SimpleXmlSerializer
    {
        public object Deserialize(XmlElement element, Type type)
        {
            object result = Activator.CreateInstance(type, true);
            foreach (FieldInfo field in type.GetFields())
            {
                XmlElementAttribute attribute = (XmlElementAttribute)Attribute.GetCustomAttribute(field, typeof(XmlElementAttribute));
                string name = attribute != null ? attribute.ElementName : field.Name;
                if (field.FieldType.IsArray)
                {
                    XmlNodeList nodes = element.SelectNodes(name);
                    Array items = Array.CreateInstance(field.FieldType.GetElementType(), nodes.Count);
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        items.SetValue(Deserialize((XmlElement)nodes[i], items.GetType().GetElementType()), i);
                    }
                    field.SetValue(result, items);
                }
                else
                {
                    XmlNode node = (XmlNode)element[name] ?? element.Attributes[name];
                    if (node != null)
                    {
                        field.SetValue(result, Convert.ChangeType(node.InnerText, field.FieldType, CultureInfo.InvariantCulture));
                    }
                }
            }
            return result;
        }
    }
}
