using System;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    [Flags]
    public enum ContactCapacitabilities
    {
        Find = 1,
        NoCreation = 2,
        NoDelete = 4,
        NoSave = 8
    }

    public enum AccountKind
    {
        Default,
        Phone,
        Local = Phone,
        Account
    }

    [Flags]
    public enum PropertyLabelType
    {
        None = 0,
        Phones = 1,
        Emails = 2,
        Web = 4,
        Dates = 8,
        Addresses = 16,
        Others = 32,
        Organizations = 64,
        All = 127
    }

    [Flags]
    public enum PropertyLabelKind
    {
        None = 0,
        Normal = 1,
        Special = 2
    }

    interface IContactManager
    {
        IContactAccountList Accounts { get; }
        IContactGroupList Groups { get; }
        IContactList Contacts { get; }
        IContactPropertyLabelList Labels { get; }
    }

    interface IContactAccount
    {
        string Name { get; }
    }

    interface IContactAccountList
    {
    }

    interface IContactGroup
    {
        string Name { get; set; }
    }

    interface IContactGroupList
    {
        IContactGroup Find(string name);
        IContactGroup Find(int id);
    }

    interface IContactList
    {
        IContact Find(int id);
    }

    interface IContactPropertyLabel
    {
        int Id { get; }
        string Name { get; }
        string LabelName { get; }
        PropertyLabelType LabelType { get; }
        PropertyLabelKind Kind { get; }
    }

    interface IContactPropertyLabelList
    {
        IContactPropertyLabel Add(int id, string labelName, string dispName, PropertyLabelType labelType, PropertyLabelKind kind);
    }

    interface IAccount
    {
    }

    interface IContact
    {
        int Id { get; }
        string FullName { get; }
        byte[] PictureData { get; }
        string GivenName { get; set; }
        string MiddleName { get; set; }
        string FamilyName { get; set; }
        IContactGroupPropertyList Groups { get; }
        IContactNormalPropertyList Emails { get; }
        IContactNormalPropertyList PhoneNumbers { get; }
        IContactIMPropertyList IMAddresses { get; }
        IContactAddressPropertyList Addresses { get; }
        IContactOrganizationPropertyList Organizations { get; }
        IContactNormalPropertyList Websites { get; }
        IContactStringPropertyList NickNames { get; }
        IContactStringPropertyList Notes { get; }
        IContactDatePropertyList Dates { get; }
        IContactNormalPropertyList Sips { get; }
    }

    interface IContact2
    {
        IContactNormalPropertyList RelatedNames { get; }
        IContactIMPropertyList SocialProfiles { get; }
    }

    interface IContactProperty : IDataItem
    {
        int Id { get; }
    }

    interface INamedProperty : IContactProperty
    {
        string Name { get; set; }
    }

    interface IContactNormalProperty : INamedProperty
    {
        string Value { get; set; }
    }

    interface IContactStringProperty : IContactProperty
    {
    }

    interface IContactGroupProperty : IContactProperty
    {
    }

    interface IContactIMProperty : IContactNormalProperty
    {
    }

    interface IAddressProperty : INamedProperty
    {
    }

    interface IOrganizationProperty : INamedProperty
    {
    }

    interface IContactDateProperty : INamedProperty
    {
    }

    interface IContactPropertyList<TI>
    {
        TI Add();
        TI Find(int id);
    }

    interface INamedPropertyList<TI>
    {
        TI Add(string name);
        TI Add(int labelId);
    }

    interface IContactGroupPropertyList
    {
    }

    interface IContactNormalPropertyList
    {
    }

    interface IContactIMPropertyList
    {
    }

    interface IContactAddressPropertyList
    {
    }

    interface IContactStringPropertyList
    {
    }

    interface IContactOrganizationPropertyList
    {
    }

    interface IContactDatePropertyList
    {
    }
}
