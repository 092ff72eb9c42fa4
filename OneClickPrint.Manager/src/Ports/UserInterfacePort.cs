/*
 * Exposes the module's function-execution and OneClickPrint catalog services on a dynamic port,
 * handing each client a server object tied to the module's main port. The function-execution
 * server is created on the first request and kept in a field so that port deactivation can shut it
 * down. The catalog server is a shared instance owned by the main port and is only handed out
 * here. Deactivation runs as a resumable sequence: the public entry prepares the caller's context,
 * a proxy dispatches to the implementation, and the implementation waits on the child shutdown
 * sequence before finishing.
 */
using CoDIA.BasicDataTypes;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using CoDIA.Services.AbstractService;
using CoDIA.Services.Application.UserInteraction.FunctionExecutionService;
using CoDIA.Frameworks.DeviceApplicationModules.BasicBaseModules;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces;
using CoDIA.Frameworks.DeviceApplicationModules.DeviceApplicationModuleBuilder.Interfaces.Attributes;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Managers;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Ports
{
  [PortDefinition("PORT_FUNCTIONEXECUTION", "UserInterfacePort")]
  [ProvidedService(typeof(IOneClickPrintCatalogServer), typeof(IOneClickPrintCatalogClient))]
  [ProvidedService(typeof(IFunctionExecutionServer), typeof(IFunctionExecutionClient))]
  public class UserInterfacePort : DynamicPortBase
  {

    /// <summary>
    /// Null until the first function-execution request and non-null afterwards. This both blocks a
    /// second request and makes deactivation shut the server down.
    /// </summary>
    private FunctionExecutionProvidedService functionExecutionServer;

    /// <summary>
    /// The user interface port
    /// </summary>
    public UserInterfacePort()
      : base(false)
    {
    }

    public IFunctionExecutionServer GetService(IFunctionExecutionClient client)
    {
      DbC.RequireParameterNotNull(this, client);
      DbC.RequireParameterNotNull(this, this.MainPort as ModuleMainPort);
      // Only one function-execution client is allowed per port. A second request fails this
      // precondition rather than replacing the server.
      DbC.Require(this, functionExecutionServer == null, "IFunctionExecutionServer was already requested.");
      // The server is built from the main port's lifetime manager, so the main port must be a
      // ModuleMainPort, which is checked above.
      functionExecutionServer = new FunctionExecutionProvidedService((this.MainPort as ModuleMainPort).ModuleLifetimeManager);
      functionExecutionServer.InitializeFunctionExecutionClient(client);
      return functionExecutionServer;
    }

    public IOneClickPrintCatalogServer GetService(IOneClickPrintCatalogClient client)
    {
      DbC.RequireParameterNotNull(this, client);
      DbC.RequireParameterNotNull(this, this.MainPort as ModuleMainPort);
      // Unlike the function-execution server, this one is not created here and must already exist
      // on the main port. Every request reuses that one instance, so all callers receive the same
      // server object.
      DbC.RequireParameterNotNull(this, (this.MainPort as ModuleMainPort).OneClickPrintCatalogProvidedService);
      (this.MainPort as ModuleMainPort).OneClickPrintCatalogProvidedService.InitializeOneClickPrintCatalogClient(client);
      return (this.MainPort as ModuleMainPort).OneClickPrintCatalogProvidedService;
    }

    public override IAbstractClient GetServiceClient(string portAliasName, System.Type requestedService)
    {
      IAbstractClient client = null;

      return client;
    }

    protected override void Initialize()
    {
    }

    /// <summary>
    /// The request is answered at once without inspecting requiredServices.
    /// </summary>
    protected override void InitializeServicesRequest(RequiredServices requiredServices)
    {
      InitializeServicesResponse();
    }

    protected override void Sequence_DeactivatePort(SequenceContext context)
    {
      // A null context starts a fresh sequence, so callers may pass null to begin deactivation.
      if (context == null)
      {
        context = new SequenceContext();
      }

      // A context from a finished run cannot be reused; the message tells callers to pass null or
      // a new context.
      if (context.IsDisposed())
      {
        throw new System.ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
      }

      // The proxy, not the implementation, is registered as the sequence function, and CoRoutine
      // then runs it with an empty argument array.
      context.ContextInformation.SequenceFunction = new SequenceFunction(Sequence_DeactivatePort_Proxy);
      CoRoutine.ExecuteSequence(context, new object[0]);
    }

    [SequenceImplementationFound]
    [SynchronousExecutionAllowed]
    private void Sequence_DeactivatePort_Proxy(SequenceContext context)
    {
      Sequence_DeactivatePort_Impl(context);
    }

    [SynchronousExecutionAllowed]
    private void Sequence_DeactivatePort_Impl(SequenceContext context)
    {
      // Only positions 0 and 1 are valid here. A negative position means the sequence never
      // started, and anything above 1 means it has already completed.
      if (context.ExecutionPosition < 0)
      {
        throw new ExecutionNotStartedException();
      }
      if (context.ExecutionPosition > 1)
      {
        throw new ExecutionFinishedException();
      }
      context.ExecutionState = SequenceContext.SequenceExecutionState.Running;

      // If no function-execution server was ever requested, the sequence skips the shutdown and
      // finishes on the first pass without yielding.
      if (context.ExecutionPosition == 0 && functionExecutionServer != null)
      {
        functionExecutionServer.Sequence_ShutDown(context.NewChild());
        context.Yield();
        // A true result returns with the state still Running, so the sequence finishes on a later
        // pass. Otherwise BreakAfterYield is set and the state is marked Finished in this pass.
        if (context.WaitForResponse(1))
        {
          return;
        }
        context.BreakAfterYield = true;
      }
      context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
    }

  }
}
