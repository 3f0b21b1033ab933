using MarketView;
using ModelView.Models;
using System;
using System.Runtime.CompilerServices;
using System.Windows;

namespace MarketView
{
    /// <summary>
    /// Holds the user name, password and agreement state used for license validation.
    /// </summary>
    internal sealed class LicenseSettings : ViewModelBase
    {
        /// <summary>
        /// Password of the user.
        /// </summary>
        private string  _password;
        /// <summary>
        /// User name of the user.
        /// </summary>
        private string  _userName;
        /// <summary>
        /// Indicates whether the user has accepted license agreement. If not, it is equal to false.
        /// </summary>
        private bool    _isAgreementAccepted;
        /// <summary>
        /// Contains a text with license agreements
        /// </summary>
        private string  _agreementInfo;

        /// <summary>
        /// Loads the stored user name and password.
        /// </summary>
        public LicenseSettings()
        {
            // Both fields are loaded with the same SingletonHolder1114 result.
            _userName = SingletonHolder222.Execute(SingletonHolder1114.Invoke());
            _password = SingletonHolder0234.Execute(SingletonHolder1114.Invoke());
        }

        /// <summary>
        /// Gets whether both the user name and the password pass the check and the license agreement is accepted.
        /// </summary>
        public bool IsValid
        {
            get 
            {
                // The non-short-circuit & runs both checks every time. The result is true only
                // when both pass and the agreement is accepted.
                if (SingletonMarker007.Invoke(_userName) & SingletonMarker007.Invoke(_password))
                {
                    return IsAgreementAccepted;
                }
                else
                {
                    return false; 
                }
            }
        }

        /// <summary>
        /// User name of the user.
        /// </summary>
        public string UserName
        {
            get
            {
                return _userName;
            }          
            set
            {
                // A null value is stored as an empty string, so the checks in IsValid and
                // HasCredentials never receive null from this setter. The second name, which is
                // also raised by Password and IsAgreementAccepted, tells bound screens to re-read
                // a value that depends on all three.
                this.SetPropertyWithDependents(ref _userName, value ?? "", new[] { ResourceStrings.Lookup(105523), ResourceStrings.Lookup(105540) });
            }
        }

        /// <summary>
        /// Password of the user.
        /// </summary>
        public string Password
            {
                get
                {
                    return _password;
                }            
                set
                {
                // Same null-to-empty rule and shared dependent name as UserName.
                this.SetPropertyWithDependents(ref _password, value ?? "", new[] { ResourceStrings.Lookup(105555), ResourceStrings.Lookup(105540) });
                }
        }    

        /// <summary>
        /// Indicates whether the user has accepted license agreement.
        /// </summary>
        public bool IsAgreementAccepted
        {
            get { return _isAgreementAccepted; }
            set { this.SetPropertyWithDependents(ref _isAgreementAccepted, value, new[] { ResourceStrings.Lookup(105572), ResourceStrings.Lookup(105540) }); }
        }

        /// <summary>
        /// Contains a text with license agreements
        /// </summary>
        public string AgreementInfo
        {
            get { return _agreementInfo; }
            // Unlike the credentials, null is stored as given, and only this property's own change
            // is announced.
            set { this.SetProperty(ref _agreementInfo, value, ResourceStrings.Lookup(105611)); }
        }

        /// <summary>
        /// Gets if the username and password are valid.
        /// </summary>
        /// <returns>Boolean true if the credentials are accepted.</returns>
        public bool HasCredentials()
        {
            return  (CredentialVerifier.Invoke(_userName, _password));
        }

        /// <summary>
        /// Stores the user name and password when they differ from the stored values, then saves the license.
        /// </summary>
        public void PersistLicense()
        {
            // With ||, a change of either the user name or the password is enough to write both
            // values back. The same SingletonMarker112 result is passed to every read and write.
            if (NameComparer.Invoke(SingletonHolder222.Execute(SingletonMarker112.Invoke()), UserName) || NameComparer.Invoke(SingletonHolder0234.Execute(SingletonMarker112.Invoke()), Password))
            {                
                UserNameWriter.Execute(SingletonMarker112.Invoke(), UserName);
                SingletonHolder0294.Execute(SingletonMarker112.Invoke(), Password);
                // This runs only after both values have been written, so it always sees the new
                // pair.
                SingletonHolder1344.Execute(SingletonMarker112.Invoke());
            }            

            // This runs whether or not the credentials were stored, so the license is always
            // recorded as saved.
            ApplicationContext.Instance.SaveSLPLicense(true);
        }


    }
}
