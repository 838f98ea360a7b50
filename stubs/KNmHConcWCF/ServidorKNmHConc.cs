// Stand-in for the application server, which can't be had here: it hosts the contract IKNmHConcWCF
// on net.tcp and answers each call from the call's own inputs and the session's state, no more.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Threading;
using KactusDiscovery;
using KNmHConcBD.ServiceReference;

namespace KNmHConcWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKNmHConc : IKNmHConcWCF
    {
        private string usuario;
        private object empresa;
        private readonly Dictionary<string, object> datos = new Dictionary<string, object>();
        private readonly Dictionary<string, object> parametros = new Dictionary<string, object>();
        private readonly List<string> proveedores = new List<string>();

        /// <summary>Hosts the service on net.tcp://localhost:{puerto}/KNmHConcWCF until the host is closed.</summary>
        public static ServiceHost Abrir(int puerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKNmHConc));
            ServiceEndpoint punto = host.AddServiceEndpoint(typeof(IKNmHConcWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + puerto + "/KNmHConcWCF");
            TiposConocidos.Aplicar(punto.Contract);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Abrir(int.Parse(args[0]));
            Console.WriteLine("KNmHConcWCF escuchando en el puerto " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        private static void Traza(string operacion, object argumento)
        {
            Console.WriteLine(operacion + " " + argumento);
        }

        private void Usa(string proveedor)
        {
            if (!proveedores.Contains(proveedor))
            {
                proveedores.Add(proveedor);
            }
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Traza("AS_ApplyUpdates", ProviderName);
            Usa(ProviderName);
            datos[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Traza("AS_GetRecords", ProviderName);
            Usa(ProviderName);
            parametros[ProviderName] = Params;
            object dato;
            datos.TryGetValue(ProviderName, out dato);
            RecsOut = dato == null ? 0 : 1;
            return dato;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Traza("AS_DataRequest", ProviderName);
            Usa(ProviderName);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Traza("AS_GetProviderNames", proveedores.Count);
            return proveedores.ToArray<object>();
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Traza("AS_GetParams", ProviderName);
            Usa(ProviderName);
            object parametro;
            parametros.TryGetValue(ProviderName, out parametro);
            return parametro;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Traza("AS_RowRequest", ProviderName);
            Usa(ProviderName);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Traza("AS_Execute", ProviderName);
            Usa(ProviderName);
            parametros[ProviderName] = Params;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuarioIN = pDataIN[0] as string;
            Traza("ProgramLogin", usuarioIN);
            if (string.IsNullOrEmpty(usuarioIN))
            {
                pDataOUT = new object[0];
                pStError = "Usuario no valido";
                return 1;
            }
            usuario = usuarioIN;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Traza("Generic", pDataIN.Length);
            List<object> salida = new List<object> { usuario, empresa };
            salida.AddRange(pDataIN.Select(dato => dato.ToString()));
            pDataOUT = salida.ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Traza("BuscarFechaServidor", "");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Traza("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Traza("BuscarPathProgramaArreglo", pStParams);
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Traza("GenerarRMT", pDataIN.Length);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Traza("AsignaEmpresa", pDataIN[0]);
            empresa = pDataIN[0];
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Traza("EjecutarSQL", pDataIN.Length);
            if (usuario == null)
            {
                pDataOUT = new object[0];
                pStError = "No hay usuario en la sesion";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
