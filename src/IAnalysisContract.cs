/*
 * A WCF service contract that lets another process run the tool with arguments, ping it, query
 * rulemap changes, or close it.
 */
using System.ServiceModel;

namespace Velvevio.Dottest.Tool.App
{
    [ServiceContract]
    internal interface IAnalysisContract
    {
        [OperationContract]
        void CloseApp();

        [OperationContract]
        void Run(string[] args);

        [OperationContract]
        void Ping();

        [OperationContract]
        bool HasRulemapChanged();
    }
}
