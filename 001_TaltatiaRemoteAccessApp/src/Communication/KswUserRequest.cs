using System.Text;
using System.Xml;

namespace Taltatia.RemoteAccess.App.Communication;

/// <summary>
/// The login request sent with TestKsw: the KSW user (empty for a Windows-integrated login) with its
/// password, and the Windows account, SID and machine it comes from. Written as XML in the style of
/// KswUserInfo, a null value as *null*.
/// </summary>
public class KswUserRequest
{
    public string id_kswxxx;
    public int reg_cislo;
    public int poradi_vyd;
    public int id_poradi;
    public string zkr_nazev_lic;
    public string server_id;
    public string app_guid;
    public string uziv_domeny;
    public string domena;
    public string sid_uzivatele;
    public string host_name;
    public string uziv_heslo;

    public string ToXml()
    {
        var sb = new StringBuilder();
        using (var wr = XmlWriter.Create(sb, new XmlWriterSettings { Indent = true, IndentChars = " " }))
        {
            wr.WriteStartDocument();
            wr.WriteStartElement("KswUserRequest");
            wr.WriteElementString("SerializationVersion", "1");
            wr.WriteElementString("id_kswxxx", id_kswxxx ?? "*null*");
            wr.WriteElementString("reg_cislo", reg_cislo.ToString());
            wr.WriteElementString("poradi_vyd", poradi_vyd.ToString());
            wr.WriteElementString("id_poradi", id_poradi.ToString());
            wr.WriteElementString("zkr_nazev_lic", zkr_nazev_lic ?? "*null*");
            wr.WriteElementString("server_id", server_id ?? "*null*");
            wr.WriteElementString("app_guid", app_guid ?? "*null*");
            wr.WriteElementString("uziv_domeny", uziv_domeny ?? "*null*");
            wr.WriteElementString("domena", domena ?? "*null*");
            wr.WriteElementString("sid_uzivatele", sid_uzivatele ?? "*null*");
            wr.WriteElementString("host_name", host_name ?? "*null*");
            wr.WriteElementString("uziv_heslo", uziv_heslo ?? "*null*");
            wr.WriteEndElement();
            wr.WriteEndDocument();
        }

        return sb.ToString();
    }

    /// <summary>
    /// For logs: who asks and from where, without the password.
    /// </summary>
    public override string ToString()
    {
        return $"KswUserRequest {id_kswxxx} {domena}\\{uziv_domeny} on {host_name}";
    }
}
