/// <summary>
/// The contact lines of a service (address, mail, web site, phone), as FicheServiceBase reads
/// them from the content and InfosServiceBloc shows them. An empty string means no such line.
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
