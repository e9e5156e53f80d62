/*
 * Holds the identity part of a license record (key type, key and customer numbers, organisation,
 * user, e-mail and a factory settings code) and turns it into JSON with Json.NET. The V2C-copying
 * constructor chains into the field constructor, which chains into the default one. So every field
 * is first given a default and then overwritten. V2CData derives from this class and overrides the
 * formatted ToString.
 */
using Newtonsoft.Json;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CalvoMex.DRM
{
    public class C2VData
    {
        public EzKey.EzKeyType EzKeyType;
        public int KeyId;
        public int CustomerId;
        public string OrgName;
        public string UserName;
        public string Email;
        public string FactorySettingsCode;

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Strings start as empty rather than null, and KeyId and CustomerId keep the int default
        /// of zero; the other constructors then overwrite these with whatever they are given, null
        /// included.
        /// </summary>
        public C2VData()
        {
            EzKeyType = EzKey.EzKeyType.Default;
            OrgName = UserName = Email = "";
            FactorySettingsCode = "";
        }
        public C2VData(EzKey.EzKeyType _ezKeyType, int _keyId, string _orgName, string _userName, string _email, string _factorySettingsCode, int _customerId = 0) : this()
        {
            EzKeyType = _ezKeyType;
            KeyId = _keyId;
            CustomerId = _customerId;
            OrgName = _orgName;
            UserName = _userName;
            Email = _email;
            FactorySettingsCode = _factorySettingsCode;
        }
        public C2VData(V2CData _V2CData) : this(_V2CData.EzKeyType, _V2CData.KeyId, _V2CData.OrgName, _V2CData.UserName, _V2CData.Email, _V2CData.FactorySettingsCode, _V2CData.CustomerId)
        {
            
        }
        public override string ToString()
        {
            return ToString(false);
        }
        /// <summary>
        /// Serializes the runtime object, so called on a V2CData the JSON also carries its license
        /// fields; doFormat true gives indented JSON, false gives one line.
        /// </summary>
        public virtual string ToString(bool doFormat)
        {
            Formatting format = doFormat ? Newtonsoft.Json.Formatting.Indented : Newtonsoft.Json.Formatting.None;
            return JsonConvert.SerializeObject(this, format);
        }
    }
}
