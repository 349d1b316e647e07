/*
 * Plain holder for Kik account details: user name, email, phone number, first and last name, and
 * login time, each with a getter and a setter.
 */
using System;

namespace ZALRELIN.Device.iCloudBackup
{
    internal class iOSKikAccount : IKikAccount
    {
        private string userName;
        private string email;
        private string phoneNumber;
        
        private string firstName;
        private string lastName;

        private DateTime loginTime;
        /************************************/
        #region IKikAccount Members

        public iOSKikAccount()
        {
        }

        public string UserName
        {
            get { return userName; }
            set { userName = value; }
        }

        public string Email
        {
            get { return email; }
            set { email = value; }
        }

        public string PhoneNumber
        {
            get { return phoneNumber; }
            set { phoneNumber = value; }
        }

        public string FirstName
        {
            get { return firstName; }
            set { firstName = value; }
        }
        
        public string LastName
        {
            get { return lastName; }
            set { lastName = value; }
        }
            
        public string FullName {
            // Joins last name then first name with no separator, so "Lee" and "Ann" give "LeeAnn".
            // A null part counts as empty, and two nulls give an empty string.
            get { return lastName + firstName; }
        }

        public DateTime LoginTime
        {
            get { return loginTime; }
            set { loginTime = value; }
        }
        #endregion
    }
}
