using System;
using System.Linq;
using Xunit;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup.Tests
{
    public class ContactTests
    {
        static readonly byte[] Photo = { 0xFF, 0xD8, 0xFF, 0xE0, 1, 2, 3 };

        internal static BackupFixture AddressBookBackup()
        {
            var fx = new BackupFixture();
            fx.AddDb("HomeDomain", "Library/AddressBook/AddressBook.sqlitedb", @"
CREATE TABLE ABPerson (ROWID INTEGER PRIMARY KEY, First TEXT, Last TEXT, Middle TEXT, FirstPhonetic TEXT, MiddlePhonetic TEXT, LastPhonetic TEXT,
 Organization TEXT, Department TEXT, Note TEXT, Kind INTEGER, Birthday TEXT, JobTitle TEXT, Nickname TEXT, Prefix TEXT, Suffix TEXT,
 FirstSort TEXT, LastSort TEXT, CreationDate INTEGER, ModificationDate INTEGER, ExternalIdentifier TEXT, StoreID INTEGER, DisplayName TEXT,
 ExternalModificationTag TEXT, ExternalUUID TEXT, FirstSortSection TEXT, LastSortSection TEXT, FirstSortLanguageIndex INTEGER,
 LastSortLanguageIndex INTEGER, PersonLink INTEGER, ImageURI TEXT, IsPreferredName INTEGER);
CREATE TABLE ABStore (ROWID INTEGER PRIMARY KEY, Name TEXT, ExternalIdentifier TEXT, Type INTEGER, ConstraintsPath TEXT,
 ExternalModificationTag TEXT, ExternalSyncTag TEXT, AccountID INTEGER);
CREATE TABLE ABAccount (ROWID INTEGER PRIMARY KEY, AccountIdentifier TEXT);
CREATE TABLE ABGroup (ROWID INTEGER PRIMARY KEY, Name TEXT, ExternalIdentifier TEXT, StoreID INTEGER, ExternalUUID TEXT, ExternalModificationTag TEXT);
CREATE TABLE ABGroupMembers (UID INTEGER PRIMARY KEY, group_id INTEGER, member_type INTEGER, member_id INTEGER);
CREATE TABLE ABMultiValue (UID INTEGER PRIMARY KEY, record_id INTEGER, property INTEGER, identifier INTEGER, label INTEGER, value TEXT);
CREATE TABLE ABMultiValueLabel (value TEXT);
CREATE TABLE ABMultiValueEntry (parent_id INTEGER, key INTEGER, value TEXT);
CREATE TABLE ABMultiValueEntryKey (value TEXT);
INSERT INTO ABStore VALUES (1, 'Local', NULL, 0, NULL, NULL, NULL, NULL);
INSERT INTO ABStore VALUES (2, 'card', 'https://contacts.icloud.com/123/carddavhome/card/', 2, NULL, NULL, NULL, 1);
INSERT INTO ABAccount VALUES (1, 'ACC-1');
INSERT INTO ABPerson (ROWID, First, Last, Organization, JobTitle, StoreID, CreationDate) VALUES (1, 'John', 'Appleseed', 'Apple', 'Dev', 1, 600000000);
INSERT INTO ABPerson (ROWID, First, Last, StoreID) VALUES (2, 'Anna', 'Berg', 2);
INSERT INTO ABGroup VALUES (1, 'Family', NULL, 1, NULL, NULL);
INSERT INTO ABGroupMembers VALUES (1, 1, 0, 1);
INSERT INTO ABMultiValueLabel (rowid, value) VALUES (1, '_$!<Mobile>!$_'), (2, '_$!<Home>!$_'), (3, '_$!<Boat>!$_'), (4, '_$!<Work>!$_');
INSERT INTO ABMultiValue VALUES (1, 1, 3, 0, 1, '+1 (555) 123-4567');
INSERT INTO ABMultiValue VALUES (2, 1, 4, 0, 2, 'John@Example.com');
INSERT INTO ABMultiValue VALUES (3, 2, 3, 0, 3, '+46 70 111 22 33');
INSERT INTO ABMultiValue VALUES (4, 1, 5, 0, 4, NULL);
INSERT INTO ABMultiValueEntryKey (rowid, value) VALUES (1, 'City'), (2, 'CountryCode');
INSERT INTO ABMultiValueEntry VALUES (4, 1, 'Cupertino'), (4, 2, 'us');");
            fx.AddDb("HomeDomain", "Library/AddressBook/AddressBookImages.sqlitedb", @"
CREATE TABLE ABThumbnailImage (record_id INTEGER, format INTEGER, data BLOB);
CREATE TABLE ABFullSizeImage (record_id INTEGER, crop_x INTEGER, data BLOB);
INSERT INTO ABThumbnailImage VALUES (1, 0, X'FFD8FFE0010203');");
            fx.AddDb("HomeDomain", "Library/Accounts/Accounts3.sqlite", @"
CREATE TABLE ZACCOUNT (Z_PK INTEGER PRIMARY KEY, ZIDENTIFIER TEXT, ZACCOUNTDESCRIPTION TEXT);
INSERT INTO ZACCOUNT VALUES (1, 'ACC-1', 'iCloud');");
            return fx;
        }

        static ContactManager Load(BackupFixture fx, bool success = true)
        {
            ContactManager manager = fx.Open().ContactManager;
            Assert.Equal(success, manager.Load(null, null).WaitTaskDone());
            return manager;
        }

        [Fact]
        public void LoadsContactsGroupsAndAccounts()
        {
            using (var fx = AddressBookBackup())
            {
                ContactManager manager = Load(fx);
                Assert.Equal(SyncState.Completed, manager.SyncState);
                Assert.Equal(2, manager.Contacts.Count);

                Contact john = manager.Contacts.Find(1);
                Assert.Equal("John Appleseed", john.FullName);
                Assert.Equal("3", john.PhoneNumbers.Single().Name);
                Assert.Equal("John@Example.com", john.Emails.Single().Value);
                Assert.Equal("Apple", john.Organizations.Single().Company);
                Contact.AddressProperty address = john.Addresses.Single();
                Assert.Equal("Cupertino", address.City);
                Assert.Equal("us", address.CountryCode);
                Assert.Null(address.ExtendedData);
                Assert.Equal("Family", john.Groups.Single().Name);
                Assert.Equal(Photo, john.PictureData);
                Assert.Equal("Local", john.AccountName);

                Contact anna = manager.Contacts.Find(2);
                Assert.Equal("Boat", anna.PhoneNumbers.Single().Name);
                Assert.NotNull(manager.Labels.Find("Boat", PropertyLabelType.All, PropertyLabelKind.Special));
                Assert.Equal("iCloud", anna.AccountName);

                Assert.Equal(1, manager.Groups.Find("family").MemberCount);
                Assert.True(((ContactAccount)manager.Accounts.Find("Local")).CanAdd);
                Assert.NotNull(manager.Accounts.Find("iCloud"));
            }
        }

        [Fact]
        public void FindsContactByNumberOrEmail()
        {
            using (var fx = AddressBookBackup())
            {
                ContactList contacts = Load(fx).Contacts;
                Assert.Equal(2, contacts.FindByNumberOrEmail("+46701112233").Id);
                Assert.Equal(1, contacts.FindByNumberOrEmail("john@example.COM").Id);
                Assert.Equal(1, contacts.FindByNumber("+15551234567").Id);
                Assert.Null(contacts.FindByNumberOrEmail("anna@example.com"));
                Assert.Null(contacts.FindByNumberOrEmail("+4912345"));
            }
        }

        [Fact]
        public void GroupAddedToContactHasName()
        {
            using (var fx = AddressBookBackup())
            {
                Contact.GroupProperty group = Load(fx).Contacts.Find(2).Groups.Add();
                group.GroupId = 1;
                Assert.Equal("Family", group.Name);
            }
        }

        [Fact]
        public void BackupWithoutAddressBookFailsEmpty()
        {
            using (var fx = new BackupFixture())
            {
                ContactManager manager = Load(fx, false);
                Assert.Equal(SyncState.Failed, manager.SyncState);
                Assert.Equal(0, manager.Contacts.Count);
                Assert.Null(manager.Contacts.FindByNumberOrEmail("+15551234567"));
            }
        }
    }
}
