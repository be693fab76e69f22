// A plain stand-in for the application server, which is not available: it hosts IKGdTiaccWCF
// with Mono's WCF and answers each call from its input and an in-memory store.
// Run as: mono AppServer.exe PORT
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Xml;
using KGdTiaccBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKGdTiaccWCF
    {
        // Shared by all sessions, keyed by provider name.
        private static readonly Dictionary<string, object> Records = new Dictionary<string, object>();
        private static readonly Dictionary<string, object> CommandTexts = new Dictionary<string, object>();

        static void Main(string[] args)
        {
            ServiceHost host = new ServiceHost(typeof(AppServer));
            ServiceEndpoint endpoint = host.AddServiceEndpoint(typeof(IKGdTiaccWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + args[0] + "/IKGdTiaccWCF");
            endpoint.Behaviors.Add(new RelatesToInspector());
            host.Open();
            Console.WriteLine("AppServer listening on " + endpoint.Address);
            while (Console.ReadLine() != null) { }
            host.Close();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (pDataIN.Length == 2 && !string.IsNullOrEmpty(pDataIN[0] as string) && !string.IsNullOrEmpty(pDataIN[1] as string))
            {
                pDataOUT = new object[] { pDataIN[0] };
                pStError = "";
                return 0;
            }
            pDataOUT = new object[0];
            pStError = "Usuario o clave vacios";
            return 1;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            lock (Records) { Records[ProviderName] = Delta; }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            object records;
            lock (Records)
            {
                if (!Records.TryGetValue(ProviderName, out records))
                    throw new FaultException("El proveedor " + ProviderName + " no tiene registros");
            }
            RecsOut = 1;
            return records;
        }

        public object AS_DataRequest(string ProviderName, object[] Data) { return Data.Length; }

        public object AS_GetProviderNames()
        {
            lock (Records) { return string.Join(",", Records.Keys); }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            object value;
            lock (CommandTexts) { CommandTexts.TryGetValue(ProviderName, out value); }
            return value;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData) { return Row; }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            if (string.IsNullOrEmpty(CommandText))
                throw new FaultException("Comando vacio para " + ProviderName);
            lock (CommandTexts) { CommandTexts[ProviderName] = CommandText; }
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor() { return DateTime.Now; }

        public void ActualizarSalidas(string pStCodProg) { Console.WriteLine("ActualizarSalidas " + pStCodProg); }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            pDataOUT = pArrPrograma;
        }

        public int GenerarRMT(object[] pDataIN) { return pDataIN.Length; }

        public void AsignaEmpresa(object[] pDataIN) { Console.WriteLine("AsignaEmpresa " + string.Join(",", pDataIN)); }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = new object[0];
                pStError = "Sentencia SQL vacia";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }

    /// <summary>
    /// Mono's fault replies carry no RelatesTo header, so a .NET client never matches them to the
    /// request. This sets it from the request's MessageId where it is missing.
    /// </summary>
    class RelatesToInspector : IDispatchMessageInspector, IEndpointBehavior
    {
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            return request.Headers.MessageId;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            if (reply != null && reply.Headers.RelatesTo == null && correlationState != null)
                reply.Headers.RelatesTo = (UniqueId)correlationState;
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) { }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) { }

        public void Validate(ServiceEndpoint endpoint) { }
    }
}
