/// <summary>
/// The contact lines of a service; an empty string means no such line.
/// </summary>
public class ContactInfos
{
    #region Properties
    public string Address { get; private set; }
    public string Mail { get; private set; }
    public string Web { get; private set; }
    public string Phone { get; private set; }
    #endregion

    public ContactInfos(string pAddress, string pMail, string pWeb, string pPhone)
    {
        Address = pAddress;
        Mail = pMail;
        Web = pWeb;
        Phone = pPhone;
    }
}
