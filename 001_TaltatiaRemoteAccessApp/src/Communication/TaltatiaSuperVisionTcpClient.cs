/*
 * Client side of the supervision TCP contract. A request is written as a method id followed by the
 * serialized SuperVisionCommData, sent, and the reply is read back. Library calls report errors as
 * strings, and these become ApplicationExceptions. A reply marked as an exception is rethrown with
 * the server's message. ProcessDataWithResponse goes through the same path.
 */
using ISTaltatia.Loader.CommunicationCore.Tcp.Client;
using ISTaltatia.Loader.CommunicationCore.Tcp.Server;
using ISTaltatia.Loader.CommunicationCore.Tcp.Shared;
using System;

namespace Taltatia.RemoteAccess.App.Communication;
public class TaltatiaSuperVisionTcpClient : TaltatiaTcpClientContractBase<ITaltatiaSuperVisionTcpContract>, ITaltatiaSuperVisionTcpContract
{
    /// <summary>
    /// Lets only one send-and-receive run at a time on each client instance.
    /// </summary>
    private object commLocker = new object();

    public TaltatiaSuperVisionTcpClient(ITaltatiaEndpoint endpoint) : base(endpoint, 10) { }


    /// <summary>
    /// Encoding and decoding happen outside the lock, and only SendWithResponse runs under it.
    /// Returns null when the send yields no buffer.
    /// </summary>
    public SuperVisionCommData ProcessCommunicationWithResponse(SuperVisionCommData commData, TaltatiaTcpConnectedSocket connectedSocket)
    {
        string err;
        var byteData = TaltatiaByteArray.GetTaltatiaByteArray(-1);
        if ((err = byteData.WriteVarInt((int)TaltatiaSuperVisionTcpContractMethodsEnum.ProcessCommunicationWithResponse)) != null)
            throw new ApplicationException("ProcessCommunicationWithResponse WriteEnum failed\r\n--\r\n" + err);
        if ((err = byteData.WriteTaltatiaByteArraySerializable(commData)) != null)
            throw new ApplicationException("ProcessCommunicationWithResponse WriteTaltatiaByteArraySerializable failed\r\n--\r\n" + err);

        TaltatiaByteArray bufferDataReceived;
        lock (commLocker)
        {
            byte responseOperation;
            // A non-null err string means the send or receive failed.
            if ((err = this.SendWithResponse(byteData, 1, out bufferDataReceived, out responseOperation)) != null)
                throw new ApplicationException("ProcessCommunicationWithResponse SendWithResponse failed\r\n--\r\n" + err);
        }

        // If no buffer is received, receivedData stays null and null is returned, which the
        // connection reports as a server that is not available.
        SuperVisionCommData receivedData = null;
        if (bufferDataReceived != null)
        {
            if ((err = bufferDataReceived.ReadTaltatiaByteArraySerializable(out receivedData)) != null)
                throw new ApplicationException("ProcessCommunicationWithResponse ReadTaltatiaByteArraySerializable failed\r\n--\r\n" + err);
        }

        // An "Exception" reply that carries MsgException is the server's error. It is rethrown
        // with the remote exception text as the inner exception's message.
        if (receivedData?.MessageType == "Exception" && receivedData.MsgException != null)
            throw new ApplicationException(receivedData.MsgException.Message, new Exception(receivedData.MsgException.ExceptionString));

        return receivedData;
    }

    public SuperVisionCommData ProcessDataWithResponse(SuperVisionCommData commData, TaltatiaTcpConnectedSocket connectedSocket)
    {
        return this.ProcessCommunicationWithResponse(commData, connectedSocket);
    }
}
