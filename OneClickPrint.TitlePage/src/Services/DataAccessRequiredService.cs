/*
 * Sends a read request for data objects to the data access server as a resumable sequence.
 * Sequence_ReadDataObjects prepares the context and hands a proxy to CoRoutine.ExecuteSequence.
 * The proxy unpacks the single parameter, and the implementation uses ExecutionPosition to decide
 * whether to send the request or only mark the sequence finished.
 */
namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Services {

  using CoDIA.Infrastructure.DesignByContract;
  using CoDIA.Infrastructure.SignalHandling;
  using CoDIA.Services.Application.DataAccess;
  using CoDIA.Services.Application.DataAccess.DataAccessService;
  using CoDIA.Services.Implementation.Clients.Application.DataAccess.DataAccessService;
  using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines;
  using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.StateMachines.StateMachineSignals;

  using CoDIA.Infrastructure.AsynchronousExecution;
  using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
  
  internal class DataAccessRequiredService {

    private StateMachineConnector stateMachineConnector;

    internal DataAccessRequiredService(IDataAccessServer server, StateMachineConnector connector) {
      DbC.RequireParameterNotNull(this, server);
      DbC.RequireParameterNotNull(this, connector);

      this.DataAccessServer = server;
      this.stateMachineConnector = connector;
    }

    internal IDataAccessServer DataAccessServer { get; }

    public void Sequence_ReadDataObjects(SequenceContext context, CoDIA.Services.Application.DataAccess.DataReference[] dataReferences){
      SequenceFunction sequenceFunction = Sequence_ReadDataObjects_Proxy_a54942e3;
      if (context == null) context = new SequenceContext();
      if (context.IsDisposed()) throw new System.ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
      context.ContextInformation.SequenceFunction = sequenceFunction;
      // The references travel as element 0 of the parameter array, which is where the proxy reads
      // them.
      CoRoutine.ExecuteSequence(context, new object[] { dataReferences });
    }

    [SequenceImplementationFound]
    private void Sequence_ReadDataObjects_Proxy_a54942e3(SequenceContext context) {
      object[] parameters = context.SequenceParameters;
      this.Sequence_ReadDataObjects_Impl_a54942e3(context, (CoDIA.Services.Application.DataAccess.DataReference[])parameters[0]);
    }

    private void Sequence_ReadDataObjects_Impl_a54942e3(SequenceContext context, DataReference[] dataReferences) {

      // A position below zero means not started, 1 means the request was already sent, and above 1
      // means finished; 0 is the only position that sends the request.
      if (context.ExecutionPosition < 0)
        throw new ExecutionNotStartedException();

      context.ExecutionState = SequenceContext.SequenceExecutionState.Started;

      if (context.ExecutionPosition != 1) {
        if (context.ExecutionPosition > 1)
          throw new ExecutionFinishedException();

        this.DataAccessServer.ReadDataObjectsRequest(context.RequestIdentifier, dataReferences);

        context.Yield();
        // When WaitForResponse(1) returns true, the method returns with the state still Started,
        // after writing the references back into parameter 0 so the proxy finds the same array on
        // the next run. Otherwise BreakAfterYield is set and execution falls through to Finished.
        if (context.WaitForResponse(1)) {
          (context.SequenceParameters)[0] = dataReferences;
          return;
        }
        context.BreakAfterYield = true;
      }

      context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
    }

    /// <summary>
    /// Each call creates a new client instance.
    /// </summary>
    internal static IDataAccessClient CreateClient() {
      IDataAccessClient client = new DataAccessClient();

      return client;
    }
  }
}
