namespace WebServices.DSDWebCommerceService {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://www.company.example/", ConfigurationName="DSDWebCommerceService.DSDWebCommerceServiceSoap")]
    public interface DSDWebCommerceServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.company.example/CreateSalesOrderJournal", ReplyAction="*")]
        WebServices.DSDWebCommerceService.CreateSalesOrderJournalResponse CreateSalesOrderJournal(WebServices.DSDWebCommerceService.CreateSalesOrderJournalRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.company.example/CreateSalesBasket", ReplyAction="*")]
        WebServices.DSDWebCommerceService.CreateSalesBasketResponse CreateSalesBasket(WebServices.DSDWebCommerceService.CreateSalesBasketRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.company.example/CreateExportSalesLog", ReplyAction="*")]
        WebServices.DSDWebCommerceService.CreateExportSalesLogResponse CreateExportSalesLog(WebServices.DSDWebCommerceService.CreateExportSalesLogRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.company.example/PostSalesOrderJournal", ReplyAction="*")]
        WebServices.DSDWebCommerceService.PostSalesOrderJournalResponse PostSalesOrderJournal(WebServices.DSDWebCommerceService.PostSalesOrderJournalRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.company.example/GetProductCatalogue", ReplyAction="*")]
        WebServices.DSDWebCommerceService.GetProductCatalogueResponse GetProductCatalogue(WebServices.DSDWebCommerceService.GetProductCatalogueRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.company.example/GetProductCatalogueFast", ReplyAction="*")]
        WebServices.DSDWebCommerceService.GetProductCatalogueFastResponse GetProductCatalogueFast(WebServices.DSDWebCommerceService.GetProductCatalogueFastRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.company.example/GetCustomerData", ReplyAction="*")]
        WebServices.DSDWebCommerceService.GetCustomerDataResponse GetCustomerData(WebServices.DSDWebCommerceService.GetCustomerDataRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.company.example/GetCustomerDataNoDetails", ReplyAction="*")]
        WebServices.DSDWebCommerceService.GetCustomerDataNoDetailsResponse GetCustomerDataNoDetails(WebServices.DSDWebCommerceService.GetCustomerDataNoDetailsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.company.example/GetRetailCustomerDetails", ReplyAction="*")]
        WebServices.DSDWebCommerceService.GetRetailCustomerDetailsResponse GetRetailCustomerDetails(WebServices.DSDWebCommerceService.GetRetailCustomerDetailsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.company.example/UpdateSalesOrderJournalDetails", ReplyAction="*")]
        WebServices.DSDWebCommerceService.UpdateSalesOrderJournalDetailsResponse UpdateSalesOrderJournalDetails(WebServices.DSDWebCommerceService.UpdateSalesOrderJournalDetailsRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://www.company.example/GetRetailCatalogue", ReplyAction="*")]
        WebServices.DSDWebCommerceService.GetRetailCatalogueResponse GetRetailCatalogue(WebServices.DSDWebCommerceService.GetRetailCatalogueRequest request);
    }
}
