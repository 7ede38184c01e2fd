/*
 * COM-visible contract with a fixed Guid for connecting to the app server, logging in, exchanging
 * generic data, reading the server date and running SQL. Its Object parameters let COM clients
 * pass variant arrays, which KNmPasun casts to object arrays.
 */
using System;
using System.Runtime.InteropServices;


namespace KNmPasunBD
{
    [ComVisible(true)]
    [Guid("104C0786-08B1-4643-AA62-AA172D758341")]
    public interface IKNmPasun
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out  Object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
