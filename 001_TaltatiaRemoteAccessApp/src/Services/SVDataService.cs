/*
 * Builds XML request messages, sends them through the injected client service and turns the XML
 * replies into firm, connection and logged-user models. Each public method takes the same path: a
 * Create...Request helper assembles a Root element through CreateRequest, Communicate sends it,
 * and GetDataFromResponse parses the reply's AppXml2 into the elements under its root. List
 * methods map every such element to a model. Detail and edit methods read only the first element,
 * and edit methods throw unless its result attribute reads "true". Most requests also carry the
 * KSWID from the application info store as UserName.
 */
using Taltatia.RemoteAccess.App.Communication;
using Taltatia.RemoteAccess.App.Models;
using Taltatia.RemoteAccess.App.Stores;
using Taltatia.RemoteAccess.App.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;
using System.Xml;

namespace Taltatia.RemoteAccess.App.Services
{
    internal class SVDataService : IDataService
    {
        /// <summary>
        /// Source of KSWID, which six of the eight request builders send as the UserName attribute.
        /// </summary>
        private readonly ApplicationInfoStore applicationInfoStore;
        /// <summary>
        /// Each public method awaits Communicate on this exactly once and passes the reply to
        /// GetDataFromResponse.
        /// </summary>
        private readonly IClientService clientService;

        public SVDataService(
            ApplicationInfoStore applicationInfoStore,
            IClientService clientService)
        {
            this.applicationInfoStore = applicationInfoStore;
            this.clientService = clientService;
        }

        /// <summary>
        /// Sends the user and every local IP address. Each returned element becomes one firm, and
        /// InNet is true only when IN_NET reads as 1.
        /// </summary>
        public async Task<IEnumerable<FirmListingModel>> GetFirmsAsync()
        {
            SuperVisionCommData request = CreateRemoteFirmListRequest();
            SuperVisionCommData response = await clientService.Communicate(request);
            IEnumerable<XmlElement> responseData = GetDataFromResponse(response);
            // Select over an empty sequence would also be empty, so this only returns sooner. The
            // Select below is deferred, so attributes are read when the caller enumerates.
            if (!responseData.Any()) return Enumerable.Empty<FirmListingModel>();

            // Because the result is a deferred LINQ query, each enumeration by the caller builds
            // fresh model instances from the same XML.
            return responseData.Select(e =>
                new FirmListingModel {
                    Id = e.AttributeData("FirmID"),
                    Name = e.AttributeData("FirmName"),
                    InNet = e.AttributeIntData("IN_NET") == 1
                });
        }

        /// <summary>
        /// Integer attributes are cast straight to their enums, so a number outside an enum's
        /// declared members still yields that enum type without any error.
        /// </summary>
        public async Task<IEnumerable<FirmConnectionListingModel>> GetConnectionsAsync(string firmId)
        {
            SuperVisionCommData request = CreateRemoteConnectionsListRequest(firmId);
            SuperVisionCommData response = await clientService.Communicate(request);
            IEnumerable<XmlElement> responseData = GetDataFromResponse(response);
            if (!responseData.Any()) return Enumerable.Empty<FirmConnectionListingModel>();

            // id_hesla goes through long.Parse inside the deferred query, so a non-numeric id
            // throws when the caller enumerates, not when this method returns. Name and
            // ExternalNotice take the text of the first child node of the nazev and externi_pozn
            // elements, or an empty string when either is absent.
            return responseData.Select(e =>
                new FirmConnectionListingModel {
                    Id = long.Parse(e.AttributeData("id_hesla")),
                    AccessLevel = (AccessLevel) e.AttributeIntData("uroven_pristupu", (int)AccessLevel.All),
                    AccessFor = e.AttributeData("pristup_pro"),
                    Accessibility =  (ConnectionAccessibility) e.AttributeIntData("dosazitelnost", (int) ConnectionAccessibility.WEB),
                    AccountValidity = (AccountValidity) e.AttributeIntData("platnost_uctu", (int) AccountValidity.Always),
                    Contact = e.AttributeData("kontakt"),
                    ConnectionType = (ConnectionType) e.AttributeIntData("typ", (int) ConnectionType.RDP),
                    Target = (Target) e.AttributeIntData("cil", (int) Target.Desktop),
                    Name = e.SelectSingleNode("nazev")?.FirstChild?.Value ?? string.Empty,
                    ExternalNotice = e.SelectSingleNode("externi_pozn")?.FirstChild?.Value ?? string.Empty,
                    Reason = e.AttributeIntData("duvod", 0) == 1,
                    DefaultType = (ConnectionDefault) e.AttributeIntData("vychozi_prip", (int) ConnectionDefault.NO)
                });
        }

        /// <summary>
        /// The request carries only FirmID, without the user name or IP addresses that the other
        /// list requests send.
        /// </summary>
        public async Task<IEnumerable<LoggedUserModel>> GetLoggedUsersAsync(string firmId)
        {
            SuperVisionCommData request = CreateLoggedUserHistoryRequest(firmId);
            SuperVisionCommData response = await clientService.Communicate(request);
            IEnumerable<XmlElement> responseData = GetDataFromResponse(response);
            if (!responseData.Any()) return Enumerable.Empty<LoggedUserModel>();

            // Both timestamps are converted by the ToDateTime extension. NDA holds only when Nda
            // reads as 1.
            return responseData.Select(e =>
                new LoggedUserModel {
                    Username = e.AttributeData("UserName"),
                    LoggedFrom = e.AttributeData("DateTimeOd").ToDateTime(),
                    LoggedUntil = e.AttributeData("DateTimeDo").ToDateTime(),
                    ConnectionType = e.AttributeData("Typ"),
                    Status = e.AttributeData("Status"),
                    NDA = e.AttributeIntData("Nda") == 1
                });
        }

        /// <summary>
        /// null is passed for idta, so IDTA goes out as an empty string.
        /// </summary>
        public async Task<FirmDetailModel> GetFirmDetailAsync(string firmId)
        {
            SuperVisionCommData request = CreateRemoteFirmDetailRequest(firmId, null);
            SuperVisionCommData response = await clientService.Communicate(request);
            // First throws InvalidOperationException when the root has no child elements, so an
            // empty reply becomes an exception here rather than an empty model.
            XmlElement responseData = GetDataFromResponse(response).First();

            // CanEdit lower-cases the attribute before comparing, so "True" and "TRUE" both count.
            return new FirmDetailModel
            {
                Notice = responseData.SelectSingleNode("UpozorneniHTML")?.FirstChild?.Value ?? string.Empty,
                NDA = responseData.SelectSingleNode("NdaTxt")?.FirstChild?.Value ?? string.Empty,
                CanEdit = responseData.AttributeData("CanUserEdit").ToLowerInvariant() == "true"
            };
        }

        /// <summary>
        /// Sends the status twice: as its integer in Status, and as Edit, which is "true" only for
        /// Status.ConnectionChange.
        /// </summary>
        public async Task<FirmConnectionDetailModel> GetConnectionDetailAsync(string firmId, long firmConnectionId, Status status, string assistanceNumber, string connectionId)
        {
            SuperVisionCommData request = CreateRemoteConnectionDetailRequest(firmId, firmConnectionId, status, assistanceNumber, connectionId);
            SuperVisionCommData response = await clientService.Communicate(request);
            XmlElement responseData = GetDataFromResponse(response).First();

            // The password arrives as plain text in the reply and is wrapped in a SecureString for
            // the model.
            string password = responseData.AttributeData("heslo", "");
            // Approve holds only when schvalit reads as 1. NDA is set to false whatever the reply
            // contains.
            return new FirmConnectionDetailModel
            {
                ConnectionType = (ConnectionType) responseData.AttributeIntData("typ", (int) ConnectionType.RDP),
                IpAddress     = responseData.AttributeData("ip", ""),
                Domain        = responseData.AttributeData("domena", ""),
                Username      = responseData.AttributeData("uzivatel", ""),
                Password      = Utils.SecureStringExtensions.ConvertToSecureString(password),
                ExeParams     = responseData.AttributeData("exe", ""),
                ValidFrom     = responseData.AttributeData("platnost_od", "").ToDateTime(),
                ValidUntil    = responseData.AttributeData("platnost_do", "").ToDateTime(),
                RequestedConnectionID = responseData.AttributeIntData("id_vyzad", -1),
                IdLink          = responseData.AttributeIntData("id_hesla_odkaz", -1),
                Approve         = responseData.AttributeIntData("schvalit", -1) == 1,
                InternalNotice  = responseData.SelectSingleNode("interni_pozn")?.FirstChild?.Value ?? string.Empty,
                Text            = responseData.SelectSingleNode("txt")?.FirstChild?.Value ?? string.Empty,
                NDA             = false
            };
        }

        /// <summary>
        /// Null identifiers are sent as empty strings by the request builder.
        /// </summary>
        public async Task<(string firmId, string aliteoId)> GetFirmIdByIdAsync(string aliteoId, string idTa)
        {
            SuperVisionCommData request = CreateRemoteFirmByIdRequest(aliteoId, idTa);
            SuperVisionCommData response = await clientService.Communicate(request);
            XmlElement responseData = GetDataFromResponse(response).First();

            bool success = string.Equals(responseData.AttributeData("result", string.Empty), "true", StringComparison.OrdinalIgnoreCase);
            string exceptionMessage = responseData.SelectSingleNode("exception")?.FirstChild?.Value ?? string.Empty;
            // Any result other than a case-insensitive "true" throws with the reply's exception
            // text, which is empty when that element is missing.
            if (!success) throw new Exception(exceptionMessage);

            string firmId = responseData.AttributeData("FirmID", string.Empty);
            // A caller-supplied aliteoId is kept. Only null is replaced by the reply's AID, so an
            // empty string passed in stays empty.
            aliteoId ??= responseData.AttributeData("AID", string.Empty);

            return (firmId, aliteoId);
        }

        /// <summary>
        /// Sends Save=D with the connection id, and checks the reply's result the same way a save
        /// does.
        /// </summary>
        public async Task DeleteConnectionAsync(string firmId, long connectionId)
        {
            var request = CreateDeleteRemoteConnectionDetailRequest(firmId, connectionId);
            SuperVisionCommData response = await clientService.Communicate(request);
            HandleEditFirmConnectionResponse(response);
        }

        /// <summary>
        /// Inserts when newConnection is true and updates the listing model's Id otherwise. Failure
        /// surfaces as an exception from the response handler.
        /// </summary>
        public async Task SaveConnectionAsync(string firmId, bool firmNda, FirmConnectionListingModel listingModel, FirmConnectionDetailModel detailModel, bool newConnection)
        {
            var request = CreateSaveConnectionRequest(firmId, firmNda, listingModel, detailModel, newConnection);
            SuperVisionCommData response = await clientService.Communicate(request);
            HandleEditFirmConnectionResponse(response);
        }

        /// <summary>
        /// Throws when the server reports anything other than a case-insensitive "true" result. The
        /// returned id is not used by any caller.
        /// </summary>
        private static string HandleEditFirmConnectionResponse(SuperVisionCommData response)
        {
            XmlElement responseData = GetDataFromResponse(response).First();

            bool success = string.Equals(responseData.AttributeData("result", string.Empty), "true", StringComparison.OrdinalIgnoreCase);
            string id = responseData.AttributeData("id", string.Empty);
            // The exception text is read before the check, so a failure reply without an exception
            // element throws with an empty message.
            string exceptionMessage = responseData.SelectSingleNode("exception")?.FirstChild?.Value ?? string.Empty;
            if (!success)
            {
                throw new Exception(exceptionMessage);
            }

            return id;
        }

        /// <summary>
        /// Turns a reply into the elements directly under its XML root. Both list and detail
        /// methods depend on this.
        /// </summary>
        private static IEnumerable<XmlElement> GetDataFromResponse(SuperVisionCommData response)
        {
            // A reply with no AppXml2, or with a MsgException, counts as failure. The exception's
            // text is used when there is one, otherwise a fixed message.
            if (string.IsNullOrEmpty(response.AppXml2) || response.MsgException != null)
            {
                throw new Exception(response.MsgException?.ToString() ?? "FirmService.GetDataFromResponse has no response and no exception");
            }

            var xmlDoc = new XmlDocument();
            // LoadXml throws XmlException when AppXml2 is not well-formed.
            xmlDoc.LoadXml(response.AppXml2);
            var nodes = xmlDoc.DocumentElement?.ChildNodes;
            // A root without children yields an empty sequence. List methods then return empty,
            // while methods calling First throw.
            if (nodes == null || nodes.Count < 1) return Enumerable.Empty<XmlElement>();

            // Every child of the root must be an element. A comment or text node there makes the
            // cast throw InvalidCastException during enumeration.
            return nodes.Cast<XmlElement>();
        }

        private SuperVisionCommData CreateRemoteFirmListRequest()
        {
            // AllIPAddresses is the comma-joined list from GetIpAddresses.
            return CreateRequest(
                "RemoteFirmList",
                attributes: new[] { ("UserName", applicationInfoStore.KSWID), ("AllIPAddresses", GetIpAddresses()) }
            );
        }

        private SuperVisionCommData CreateRemoteFirmByIdRequest(string aliteoId, string idTa)
        {
            return CreateRequest(
                "RemoteFirmByIdentificator",
                attributes: new[] { ("AliteoID", aliteoId ?? ""), ("IDTA", idTa ?? "") }
                );
        }

        private SuperVisionCommData CreateRemoteConnectionsListRequest(string firmId)
        {
            return CreateRequest(
                "RemoteConnectionsList",
                attributes: new[] { ("UserName", applicationInfoStore.KSWID), ("FirmID", firmId), ("AllIPAddresses", GetIpAddresses()) }
            );
        }

        /// <summary>
        /// idta is sent as its decimal text, or as an empty string when null.
        /// </summary>
        private SuperVisionCommData CreateRemoteFirmDetailRequest(string firmId, int? idta)
        {
            return CreateRequest(
                "RemoteFirmDetail",
                attributes: new[] { ("UserName", applicationInfoStore.KSWID), ("FirmID", firmId), ("IDTA", idta?.ToString() ?? "") }
            );
        }

        private SuperVisionCommData CreateLoggedUserHistoryRequest(string firmId)
        {
            return CreateRequest(
                "LoggedUsersHistory",
                attributes: new[] { ("FirmID", firmId) }
            );
        }

        private SuperVisionCommData CreateRemoteConnectionDetailRequest(string firmId, long firmConnectionId, Status status, string assistanceNumber, string connectionId)
        {
            // Status goes out as its integer value. Duvod is always sent as an empty CDATA child
            // element.
            return CreateRequest(
                "RemoteConnectionDetail",
                new[] {
                    ("UserName", applicationInfoStore.KSWID),
                    ("HesloID", firmConnectionId.ToString()),
                    ("IDKA", assistanceNumber),
                    ("Edit", status == Status.ConnectionChange ? "true" : "false"),
                    ("Status", ((int)status).ToString()),
                    ("FirmID", firmId),
                    ("ConnectionID", connectionId ?? "")
                },
                elements: new[] {
                    ("Duvod","")
                }
            );
        }

        private SuperVisionCommData CreateSaveConnectionRequest(string firmId, bool firmNda, FirmConnectionListingModel listingModel, FirmConnectionDetailModel detailModel, bool newConnection)
        {
            return CreateRequest(
                "SaveRemoteConnectionDetail",
                attributes: new[] {
                    ("UserName", applicationInfoStore.KSWID),
                    ("FirmID", firmId),
                    ("Save", newConnection ? "I" : "U"),
                    ("HesloID", newConnection ? "0" : listingModel.Id.ToString()),
                    ("PlatnostOd", detailModel.ValidFrom.ToString("dd.MM.yyyy HH:mm:ss.fff")),
                    ("PlatnostDo", detailModel.ValidUntil.ToString("dd.MM.yyyy HH:mm:ss.fff")),
                    ("IDvyzad", detailModel.RequestedConnectionID?.ToString() ?? ""),
                    ("IDheslaOdkaz", detailModel.IdLink.ToString()),
                    ("IP", detailModel.IpAddress),
                    ("Domena", detailModel.Domain),
                    ("Uzivatel", detailModel.Username),
                    ("Heslo", detailModel.Password.ConvertToString()),
                    ("UrovenPristupu", ((int)listingModel.AccessLevel).ToString()),
                    ("PristupPro", listingModel.AccessFor),
                    ("Dosazitelnost", ((int)listingModel.Accessibility).ToString()),
                    ("PlatnostUctu", ((int)listingModel.AccountValidity).ToString()),
                    ("Kontakt", listingModel.Contact),
                    ("Typ", ((int)listingModel.ConnectionType).ToString()),
                    ("exe", detailModel.ExeParams),
                    ("Cil", ((int) listingModel.Target).ToString()),
                    ("Nazev", listingModel.Name),
                    ("duvod", listingModel.Reason ? "true" : "false"),
                    ("schvalit", detailModel.Approve ? "true" : "false"),
                    ("nda", firmNda ? "1" : "0"),
                    ("vychozi_prip", ((int) listingModel.DefaultType).ToString()),
                },
                elements: new[] {
                    ("txt", detailModel.Text),
                    ("InterniPozn", detailModel.InternalNotice),
                    ("ExterniPozn", listingModel.ExternalNotice),
                }
            );
        }

        private SuperVisionCommData CreateDeleteRemoteConnectionDetailRequest(string firmId, long idHesla)
        {
            return CreateRequest(
                "DeleteRemoteConnectionDetail",
                attributes: new[] {
                    ("UserName", applicationInfoStore.KSWID),
                    ("FirmID", firmId),
                    ("Save", "D"),
                    ("HesloID", idHesla.ToString()),
                }
            );
        }

        /// <summary>
        /// Writes a single Root element with the attributes in array order, then each element as a
        /// child holding one CDATA section, with null written as empty text. AppXml2 starts empty
        /// because GetDataFromResponse reads the reply text from that field.
        /// </summary>
        private static SuperVisionCommData CreateRequest(string requestType, (string, string)[] attributes, (string, string)[] elements = null)
        {
            // The writer targets a StringWriter, so the declaration and output follow that
            // writer's UTF-16 encoding rather than the UTF8 setting given here.
            var xmlWriterSettings = new XmlWriterSettings()
            {
                Indent = true,
                Encoding = System.Text.Encoding.UTF8
            };

            using var stringWriter = new StringWriter();
            using var xtw = XmlWriter.Create(stringWriter, xmlWriterSettings);

            xtw.WriteStartDocument();
            xtw.WriteStartElement("Root");
            foreach ((string Name, string Value) in attributes)
            {
                xtw.WriteAttributeString(Name, Value);
            }
            if (elements != null)
            {
                foreach ((string Name, string Value) in elements)
                {
                    xtw.WriteStartElement(Name);
                    xtw.WriteCData(Value ?? "");
                    xtw.WriteEndElement();
                }
            }

            xtw.WriteEndElement();
            xtw.WriteEndDocument();
            // Flush moves buffered output into the StringWriter before ToString reads it. The
            // writers are disposed only after the return expression has been evaluated.
            xtw.Flush();

            return new SuperVisionCommData { MessageType = requestType, AppXml = stringWriter.ToString(), AppXml2 = "" };
        }

        /// <summary>
        /// Includes every unicast address, IPv4 and IPv6 alike, on every interface the system
        /// reports, loopback included, in enumeration order.
        /// </summary>
        private static string GetIpAddresses()
        {
            var ipAddresses = NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(interf => interf.GetIPProperties().UnicastAddresses)
                .Select(addr => addr.Address.ToString());

            return string.Join(",", ipAddresses);
        }
    }
}
