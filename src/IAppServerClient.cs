/*
 * COM-visible contract with a fixed GUID for a client of a remote application server.
 * Set_Appserver names the endpoint. The other members pass COM variants typed as object to remote
 * operations and hand results back through return values and out parameters.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPdjefBD
{
    [ComVisible(true), 
     GuidAttribute("777FE828-3A1A-42DC-BBAA-AF2D6D98AC4F")]
    public interface IAppServerClient
    {
                       
           /// <summary>
           /// In KNmPdjef this builds the channel every other member forwards through, so it has to
           /// be called first.
           /// </summary>
           void Set_Appserver(string host, string port);

        #region Interfase Factura

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        object CrearNovedades(object pParametrosIn, out object pParametrosOut);
        object ActualizaDesiTerminadas(ref object PdataIn, out object pDataOtu, out string pError);

        #endregion Interfase Factura
    }
}
