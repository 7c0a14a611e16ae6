/*
 * Declares the COM-visible interface, under a fixed GUID, that KNmTrapt implements. Array data
 * crosses it typed as plain object, and several methods return an int status alongside out results
 * or an error string.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmTraptBD
{
    [Guid("CAB9ACF4-E3B7-4913-BF8F-ABB916AFF711")]
    [ComVisible(true)]
    public interface IKNmTrapt
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma,
            string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
