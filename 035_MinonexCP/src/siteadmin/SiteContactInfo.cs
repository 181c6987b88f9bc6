/*
 * Holds a site contact's name, email address and phone number.
 */
namespace Minonex.CP.siteadmin
{
    public struct SiteContactInfo
    {
        public string Name;
        public string Email;
        public string Phone;
    };
}
