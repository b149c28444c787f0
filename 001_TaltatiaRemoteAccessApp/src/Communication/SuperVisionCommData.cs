using ISTaltatia.Loader.CommunicationCore.Tcp.Shared;

namespace Taltatia.RemoteAccess.App.Communication;

/// <summary>
/// One message to or from the supervision server: its type, the request XML (AppXml), the reply XML
/// (AppXml2), and the server's error, if any. Serialized field by field, in the same order on both
/// sides.
/// </summary>
public class SuperVisionCommData : ITaltatiaByteArraySerializable
{
    public string MessageType { get; set; }
    public string AppXml { get; set; }
    public string AppXml2 { get; set; }

    /// <summary>
    /// Null when the server reports no error.
    /// </summary>
    public SuperVisionCommException MsgException { get; set; }

    public string FromTaltatiaByteArray(TaltatiaByteArray byteData)
    {
        string res;
        if ((res = byteData.ReadString(out string messageType)) != null
            || (res = byteData.ReadString(out string appXml)) != null
            || (res = byteData.ReadString(out string appXml2)) != null
            || (res = byteData.ReadBool(out bool hasException)) != null)
        {
            return TaltatiaTcpShared.FailExt(res, "SuperVisionCommData FromTaltatiaByteArray failed");
        }

        MessageType = messageType;
        AppXml = appXml;
        AppXml2 = appXml2;
        MsgException = null;
        if (hasException)
        {
            if ((res = byteData.ReadString(out string message)) != null
                || (res = byteData.ReadString(out string exceptionString)) != null)
            {
                return TaltatiaTcpShared.FailExt(res, "SuperVisionCommData FromTaltatiaByteArray failed - MsgException");
            }

            MsgException = new SuperVisionCommException { Message = message, ExceptionString = exceptionString };
        }

        return null;
    }

    public string ToTaltatiaByteArray(TaltatiaByteArray byteData)
    {
        string res;
        if ((res = byteData.WriteString(MessageType)) != null
            || (res = byteData.WriteString(AppXml)) != null
            || (res = byteData.WriteString(AppXml2)) != null
            || (res = byteData.WriteBool(MsgException != null)) != null
            || (MsgException != null
                && ((res = byteData.WriteString(MsgException.Message)) != null
                    || (res = byteData.WriteString(MsgException.ExceptionString)) != null)))
        {
            return TaltatiaTcpShared.FailExt(res, "SuperVisionCommData ToTaltatiaByteArray failed");
        }

        return null;
    }
}

/// <summary>
/// The error the server reports in a reply: its message and the full exception text.
/// </summary>
public class SuperVisionCommException
{
    public string Message { get; set; }
    public string ExceptionString { get; set; }

    public override string ToString()
    {
        return string.IsNullOrEmpty(ExceptionString) ? Message : $"{Message}{Environment.NewLine}{ExceptionString}";
    }
}
