namespace KNmPdjefBD.ServiceReference {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmPdjefWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKNmPdjefWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPdjefWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmPdjefWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPdjefWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmPdjefWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPdjefWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmPdjefWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPdjefWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmPdjefWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPdjefWCF/AS_GetParams", ReplyAction="http://kactus/IKNmPdjefWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPdjefWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmPdjefWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPdjefWCF/AS_Execute", ReplyAction="http://kactus/IKNmPdjefWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPdjefWCF/ProgramLogin", ReplyAction="http://kactus/IKNmPdjefWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPdjefWCF/Generic", ReplyAction="http://kactus/IKNmPdjefWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPdjefWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmPdjefWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPdjefWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmPdjefWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPdjefWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmPdjefWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPdjefWCF/GenerarRMT", ReplyAction="http://kactus/IKNmPdjefWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPdjefWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmPdjefWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPdjefWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmPdjefWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPdjefWCF/CrearNovedades", ReplyAction="http://kactus/IKNmPdjefWCF/CrearNovedadesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object CrearNovedades(object[] pParametrosIn, out object[] pParametrosOut);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmPdjefWCF/ActualizaDesiTerminadas", ReplyAction="http://kactus/IKNmPdjefWCF/ActualizaDesiTerminadasResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object ActualizaDesiTerminadas(ref object[] PdataIn, out object[] pDataOtu, out string pError);
    }
}
