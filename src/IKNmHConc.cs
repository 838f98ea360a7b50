/*
 * Declares the COM-visible contract through which a COM client sets the server address and port,
 * logs in, and calls the remote operations, with arrays and results passed as plain object so they
 * cross COM as variants.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;

namespace KNmHConcBD
{
    [ComVisible(true)]
    [Guid("AB6FE5AA-704A-4583-84F5-AE32034F1846")]
    public interface IKNmHConc
    {
        void Set_Appserver(string servidor, string puerto);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
