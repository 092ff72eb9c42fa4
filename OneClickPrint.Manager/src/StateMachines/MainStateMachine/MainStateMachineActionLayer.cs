/*
 * Carries out the main state machine's actions for the Initialize, Close, Print and SavePDF
 * function requests, for cancel requests and for opening the catalog. Each request arrives as a
 * one-element array holding a SignalContainer whose Sender is the provided service that must be
 * answered. Initialize, Print and SavePDF answer at once with a new OCPFunctionHandle, start
 * progress for it and forward a signal through the ModuleLifetimeManager's StateMachineConnector
 * to the initialization or print state machine. The four handle fields are the shared state: each
 * is set when its request is accepted and cleared when the function ends, and ProcessCancel
 * compares incoming handles against them. Print, SavePDF and catalog preparation run as resumable
 * sequences that either finish in one pass or save their locals on the SequenceContext and finish
 * on a later call.
 */
using System;
using CoDIA.Infrastructure;
using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.Logging;
using CoDIA.Services.Application.UserInteraction.FunctionExecutionService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Services.FunctionItems;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.StateMachineSignals;
using SanfordStateMachine;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.FunctionExecutionService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Exceptions;
using Managers = ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Managers;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.StateMachines.MainStateMachine
{
  /// <summary>
  /// Defines the MainStateMachine's (action layer) methods.
  /// </summary>
  public class MainStateMachineActionLayer
  {
    #region private fields
    /// <summary>
    /// Stores the ModuleLifetimeManager.
    /// </summary>
    private readonly Managers.ModuleLifetimeManager moduleLifetimeManager;

    /// <summary>
    /// Function handle of the Initialize() function request.
    /// </summary>
    private OCPFunctionHandle functionHandleInitialize;

    /// <summary>
    /// Function handle of the Close() function request.
    /// </summary>
    private OCPFunctionHandle functionHandleClose;

    /// <summary>
    /// Function Handle of the Print() function request.
    /// </summary>
    private OCPFunctionHandle functionHandlePrint;

    /// <summary>
    /// Function Handle of the SavePDF() function request.
    /// </summary>
    private OCPFunctionHandle functionHandleSavePDF;
    #endregion private fields

    #region constructor
    /// <summary>
    /// Creates an instance of this class.
    /// </summary>
    /// <param name="moduleLifetimeManager">The ModuleLifetimeManager.</param>
    public MainStateMachineActionLayer( Managers.ModuleLifetimeManager moduleLifetimeManager )
    {
      // Every action reaches the progress manager and the state machine connector through this
      // manager, so it must exist before any action runs.
      DbC.RequireParameterNotNull( this, moduleLifetimeManager );

      this.moduleLifetimeManager = moduleLifetimeManager;

      // A null handle means that function is not running; Sequence_Print_Impl and
      // Sequence_SavePDF_Impl require their handle to be null before they start a new one.
      functionHandleInitialize = null;
      functionHandleClose = null;
      functionHandlePrint = null;
      functionHandleSavePDF = null;
    }
    #endregion constructor

    #region action methods (in alphabetical order)
    /// <summary>
    /// Initialize the Function Execution Service
    /// </summary>
    /// <param name="entryActionParameters">An array with only one element which contains the SignalContainer which
    /// contains another array with the provided service event details new service and further arguments.</param>
    public void Initialize( object[] entryActionParameters )
    {
      // The caller must pass exactly one element, a SignalContainer sent by a
      // FunctionExecutionProvidedService; any other shape fails the contract before any state
      // changes.
      DbC.RequireParameterNotNull( this, entryActionParameters );
      DbC.Require( this, entryActionParameters.Length == 1, "Expected length is 0, received: " + entryActionParameters.Length );
      DbC.Require( this, entryActionParameters[ 0 ] is SignalContainer, "SignalContainer expected" );
      SignalContainer signalContainer = entryActionParameters[ 0 ] as SignalContainer;
      DbC.Require( this, signalContainer.Sender is FunctionExecutionProvidedService, "FunctionExecutionProvidedService expected" );
      FunctionExecutionProvidedService functionExecutionProvidedService = signalContainer.Sender as FunctionExecutionProvidedService;
      // The handle is stored before the initialization state machine is signalled because
      // InitializationSucceeded and InitializationFailed later finish the function through this
      // same field, and ProcessCancel matches against it.
      functionHandleInitialize = new OCPFunctionHandle();
      // The request is acknowledged with success straight away; the real outcome is reported later
      // with FunctionFinishedNotification when the initialization state machine ends.
      functionExecutionProvidedService.InvokeFunctionResponse( signalContainer.SignalIdentifier,
                                                               CoDIAException.Success,
                                                               functionHandleInitialize );
      // Progress is keyed to the new handle, so later progress reports belong to this Initialize
      // call until ResetCurrentFunctionService is called.
      moduleLifetimeManager.ProgressManager.StartNewProgress( functionHandleInitialize );

      // Request identifier 0 is passed here; the sequences below pass context.RequestIdentifier
      // instead so the response can be matched to the waiting sequence.
      moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.InitializationStateMachine,
                                                                            0, this, EventID.Signals.Module.Initialize );
    }

    /// <summary>
    /// Call a OCP OpenCatalog directly
    /// </summary>
    /// <param name="context">Sequence Context</param>
    /// <param name="entryActionParameters">Further Arguments</param>
    [ SynchronousExecutionAllowed() ]
    private void Sequence_PrepareCatalog_Impl( SequenceContext context, object[] entryActionParameters )
    {
      // These locals are the sequence state: on a suspended run they are pushed onto the context,
      // and on the resumed run they are popped back before use.
      SignalContainer signalContainer = null;
      OneClickPrintCatalogProvidedService oneClickPrintCatalogProvidedService = null;
      int argumentCount = 0;
      bool succeeded = false;

      // A negative position means the sequence was never started through
      // CoRoutine.ExecuteSequence.
      if (context.ExecutionPosition < 0) throw new ExecutionNotStartedException();
      context.ExecutionState = SequenceContext.SequenceExecutionState.Running;

      // Any position other than 0 is a resumed call, so the saved locals are popped in the reverse
      // of the push order used before returning below; changing one order without the other makes
      // these casts fail.
      if (context.ExecutionPosition != 0)
      {
        // resumed execution: restore the saved state
        succeeded = ( bool )context.PopObject();
        argumentCount = ( int )context.PopObject();
        oneClickPrintCatalogProvidedService = ( OneClickPrintCatalogProvidedService )context.PopObject();
        signalContainer = ( SignalContainer )context.PopObject();
      }

      // Position 0 runs the request part; position 1 skips it and goes straight to evaluating the
      // response; anything above 1 means the sequence already ran to its end.
      if (context.ExecutionPosition != 1)
      {
        if (context.ExecutionPosition > 1) throw new ExecutionFinishedException();

        // first execution
        DbC.RequireParameterNotNull( this, entryActionParameters );
        // The count is kept only so it can be saved and restored with the other locals across a
        // suspension.
        argumentCount = entryActionParameters.Length;
        DbC.Require( this, entryActionParameters.Length == 1, "Expected length is 0, received: " + argumentCount );
        DbC.Require( this, entryActionParameters[ 0 ] is SignalContainer, "SignalContainer expected" );
        signalContainer = entryActionParameters[ 0 ] as SignalContainer;
        DbC.Require( this, signalContainer.Sender is OneClickPrintCatalogProvidedService, "OneClickPrintCatalogProvidedService expected" );
        oneClickPrintCatalogProvidedService = signalContainer.Sender as OneClickPrintCatalogProvidedService;

        // The catalog request is answered at once with the catalog handle already held by the
        // catalog service, cast to OneClickPrintCatalogHandle.
        oneClickPrintCatalogProvidedService.Client.OpenCatalogResponse( signalContainer.SignalIdentifier,
                                                                        CoDIAException.Success,
                                                                        ( OneClickPrintCatalogHandle )moduleLifetimeManager.StateMachineConnector.OCPCatalogService.CatalogHandle );

        // The OpenCatalog request goes to the initialization state machine under this sequence's
        // request identifier, and its response is what the yield below waits for.
        moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.InitializationStateMachine,
                                                                              context.RequestIdentifier, this,
                                                                              EventID.Signals.OneClickPrintCatalog.OpenCatalog.Request );

        // If WaitForResponse returns true the response is not yet available, so the locals are
        // saved and the method returns; the next call comes in at position 1 and continues at the
        // result evaluation.
        context.Yield();  // wait for response...

        if (context.WaitForResponse( 1 ))
        {
          // The push order must mirror the pop order above: signalContainer first, succeeded last,
          // because the pops run the other way round.
          context.PushObject( signalContainer );
          context.PushObject( oneClickPrintCatalogProvidedService );
          context.PushObject( argumentCount );
          context.PushObject( succeeded );
          (( object[] )context.SequenceParameters)[ 0 ] = entryActionParameters;
          return;
        }
        // Reaching here means the response was already available, so execution falls through to
        // the result evaluation in this same call.
        context.BreakAfterYield = true;
      }

      // The outcome comes only from the context's ExecutionResult; any restored value of succeeded
      // is overwritten here.
      succeeded = context.ExecutionResult.IsSuccessful();
      if (succeeded)
      {
        // success
        moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.MainStateMachine, 0, this, EventID.Signals.Commands.OpenCatalog.Succeeded, null );
      }
      else
      {
        moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.MainStateMachine, 0, this, EventID.Signals.Commands.OpenCatalog.Failed, null );
      }

      // Marking the context Finished ends the sequence; a further call with the same context at a
      // position above 1 would throw ExecutionFinishedException.
      context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
    }

    /// <summary>
    /// Proxy call 
    /// </summary>
    /// <param name="context">Sequence context</param>
    [ SequenceImplementationFound() ]
    [ SynchronousExecutionAllowed() ]
    private void Sequence_PrepareCatalog_Proxy( SequenceContext context )
    {
      // SequenceParameters is the one-element wrapper built by Sequence_PrepareCatalog, so element
      // 0 is the original entry action parameter array.
      object[] parameters = ( object[] )context.SequenceParameters;
      Sequence_PrepareCatalog_Impl( context, ( object[] )parameters[ 0 ] );
    }

    /// <summary>
    /// Generic sequence prepare Catalog method
    /// </summary>
    /// <param name="context">Sequence Context</param>
    /// <param name="entryActionParameters">Further Arguments</param>
    public void Sequence_PrepareCatalog( SequenceContext context, object[] entryActionParameters )
    {
      // The proxy, not the _Impl method, is registered because the sequence function receives only
      // the context; the proxy unwraps the parameters from it.
      SequenceFunction sequenceFunction = new SequenceFunction( Sequence_PrepareCatalog_Proxy );
      // A null context starts a fresh sequence; passing a context from an earlier suspended run
      // continues that run instead.
      if (context == null) context = new SequenceContext();
      // A disposed context belongs to a finished sequence and cannot be reused.
      if (context.IsDisposed()) throw new ObjectDisposedException( "SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again." );

      context.ContextInformation.SequenceFunction = sequenceFunction;
      // The parameter array is wrapped in a new one-element array so the whole array travels as
      // element 0 of SequenceParameters.
      CoRoutine.ExecuteSequence( context, new object[] { entryActionParameters } );
    }

    /// <summary>
    /// Sends the InitializationFailed event to the InitializationStateMachine.
    /// </summary>
    public void InitializationFailed()
    {
      // The initialize function is finished with an error through the handle created in
      // Initialize, so Initialize must have run first for the caller to get the matching handle.
      moduleLifetimeManager.StateMachineConnector.FunctionExecutionService.FunctionFinishedNotification( new CoDIAException( "Initialization failed." ),
                                                                                                          functionHandleInitialize, new OCPFunctionResult() );

      // Progress is reset and the function execution service disconnected before the failure
      // signals are sent, so the state machines react with no function still attached.
      moduleLifetimeManager.ProgressManager.ResetCurrentFunctionService();
      moduleLifetimeManager.StateMachineConnector.DisconnectFunctionExecutionService();
      moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.MainStateMachine, 0, this, EventID.Signals.Commands.Initialize.Failed, null );
      // Both the main and the initialization state machine receive Failed, each under request
      // identifier 0.
      moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.InitializationStateMachine, 0, this, EventID.Signals.Commands.Initialize.Failed, null );

      // Clearing the field lets a later Initialize create a fresh handle and stops ProcessCancel
      // from treating the old handle as the running initialize.
      functionHandleInitialize = null;
    }

    /// <summary>
    /// Sends the InitializationSucceeded event to the InitializationStateMachine class.
    /// </summary>
    public void InitializationSucceeded()
    {
      // Mirrors InitializationFailed step by step, but reports CoDIAException.Success and sends
      // Succeeded to both state machines.
      moduleLifetimeManager.StateMachineConnector.FunctionExecutionService.FunctionFinishedNotification( CoDIAException.Success,
                                                                                                          functionHandleInitialize, new OCPFunctionResult() );

      moduleLifetimeManager.ProgressManager.ResetCurrentFunctionService();
      moduleLifetimeManager.StateMachineConnector.DisconnectFunctionExecutionService();
      moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.MainStateMachine, 0, this, EventID.Signals.Commands.Initialize.Succeeded, null );
      moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.InitializationStateMachine, 0, this, EventID.Signals.Commands.Initialize.Succeeded, null );

      functionHandleInitialize = null;
    }

    /// <summary>
    /// Answers the Close() function request and creates the Close function handle.
    /// </summary>
    /// <param name="entryActionParameters">An array with only one element which contains the SignalContainer which
    /// did contain another array with the provided service event details new service and further arguments.</param>
    public void CloseRequest( object[] entryActionParameters )
    {
      // Unlike Initialize, the sender type is checked with an as-cast followed by a null check, so
      // a sender of another type fails the second null contract.
      SignalContainer signalContainer = GetSignalContainer( entryActionParameters );
      DbC.RequireParameterNotNull( this, signalContainer.Sender );
      FunctionExecutionProvidedService functionExecutionProvidedService = signalContainer.Sender as FunctionExecutionProvidedService;
      DbC.RequireParameterNotNull( this, functionExecutionProvidedService );

      // The close handle is only created and returned here; Close must be called afterwards to
      // finish it, and it requires this field to be set.
      functionHandleClose = new OCPFunctionHandle();
      functionExecutionProvidedService.InvokeFunctionResponse( signalContainer.SignalIdentifier, CoDIAException.Success, functionHandleClose );
    }

    /// <summary>
    /// Sends the Close event to the InitializationStateMachine class.
    /// </summary>
    /// <param name="args">An array with only one element which contains the SignalContainer which
    /// did contain another array with the provided service event details new service and further arguments.</param>
    public void Close( object[] args )
    {
      // Close fails its contract unless CloseRequest has created the handle first.
      DbC.RequireParameterNotNull( this, functionHandleClose );
      SignalContainer signalContainer = GetSignalContainer( args );
      DbC.RequireParameterNotNull( this, signalContainer.Arguments );
      DbC.Require( this, signalContainer.Arguments.Length == 1, "One argument expected, received: " + signalContainer.Arguments.Length );
      // The single argument must be the CoDIAException that carries the close outcome; any other
      // type becomes null and fails the next contract.
      CoDIAException result = signalContainer.Arguments[ 0 ] as CoDIAException;
      DbC.RequireParameterNotNull( this, result );

      // Only a successful close finishes the function, resets progress, disconnects the service
      // and sends Module.Close to the initialization state machine.
      if (result.IsSuccess())
      {
        moduleLifetimeManager.StateMachineConnector.FunctionExecutionService.FunctionFinishedNotification( result,
                                                                                                            functionHandleClose, new OCPFunctionResult() );
        moduleLifetimeManager.ProgressManager.ResetCurrentFunctionService();
        moduleLifetimeManager.StateMachineConnector.DisconnectFunctionExecutionService();
        moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.MainStateMachine, 0, this, EventID.Signals.Commands.Close.Succeeded );
        moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.InitializationStateMachine, 0, this, EventID.Signals.Module.Close );
        // The handle is cleared only after success, so a failed close leaves it in place for a
        // later Close call.
        functionHandleClose = null;
      }
      else
      {
        // On failure only the main state machine is told; no finish notification is sent and the
        // function execution service stays connected.
        moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.MainStateMachine, 0, this, EventID.Signals.Commands.Close.Failed );
      }
    }

    /// <summary>
    /// Proxy call 
    /// </summary>
    /// <param name="context">Sequence Context</param>
    [ SequenceImplementationFound() ]
    [ SynchronousExecutionAllowed() ]
    private void Sequence_Print_Proxy( SequenceContext context )
    {
      // Same unwrapping as the catalog proxy: element 0 of the wrapper is the original parameter
      // array.
      object[] parameters = ( object[] )context.SequenceParameters;
      Sequence_Print_Impl( context, ( object[] )parameters[ 0 ] );
    }

    /// <summary>
    /// Generic sequence print method
    /// </summary>
    /// <param name="context">Sequence Context</param>
    /// <param name="entryActionParameters">Further Arguments</param>
    public void Sequence_Print( SequenceContext context, object[] entryActionParameters )
    {
      // Same start pattern as Sequence_PrepareCatalog: null context starts fresh, a disposed
      // context is refused, and the proxy receives the wrapped parameters.
      SequenceFunction sequenceFunction = new SequenceFunction( Sequence_Print_Proxy );
      if (context == null) context = new SequenceContext();
      if (context.IsDisposed()) throw new ObjectDisposedException( "SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again." );

      context.ContextInformation.SequenceFunction = sequenceFunction;
      CoRoutine.ExecuteSequence( context, new object[] { entryActionParameters } );
    }

    /// <summary>
    /// Call a print process directly
    /// </summary>
    /// <param name="context">Sequence Context</param>
    /// <param name="entryActionParameters">Further Arguments</param>
    [ SynchronousExecutionAllowed() ]
    private void Sequence_Print_Impl( SequenceContext context, object[] entryActionParameters )
    {
      // Print saves three locals across a suspension; the pops below must stay in the reverse of
      // the three pushes.
      SignalContainer signalContainer = null;
      FunctionExecutionProvidedService functionExecutionProvidedService = null;
      bool succeeded = false;

      // The position checks follow the same scheme as the catalog sequence: 0 is the first run, 1
      // the resumed run, above 1 already finished.
      if (context.ExecutionPosition < 0) throw new ExecutionNotStartedException();
      context.ExecutionState = SequenceContext.SequenceExecutionState.Running;

      if (context.ExecutionPosition != 0)
      {
        // resumed execution: restore the saved state
        succeeded = ( bool )context.PopObject();
        functionExecutionProvidedService = ( FunctionExecutionProvidedService )context.PopObject();
        signalContainer = ( SignalContainer )context.PopObject();
      }

      // Besides the first-run work, this block enforces that only one print runs at a time: a
      // non-null print handle fails the contract before a new one is created.
      if (context.ExecutionPosition != 1)
      {
        if (context.ExecutionPosition > 1) throw new ExecutionFinishedException();

        // first execution
        DbC.Require( this, functionHandlePrint == null, "Print function handle already initialized!" );
        signalContainer = GetSignalContainer( entryActionParameters );
        DbC.Require( this, signalContainer.Sender is FunctionExecutionProvidedService, "FunctionExecutionProvidedService expected" );
        functionExecutionProvidedService = signalContainer.Sender as FunctionExecutionProvidedService;

        // The handle is created and returned to the caller before printing starts, so a cancel
        // request can match it while the print state machine is still working.
        functionHandlePrint = new OCPFunctionHandle();
        functionExecutionProvidedService.InvokeFunctionResponse( signalContainer.SignalIdentifier,
                                                                 CoDIAException.Success,
                                                                 functionHandlePrint );
        // Progress is keyed to the print handle and is reset at the end of this method on both the
        // success and the failure path.
        moduleLifetimeManager.ProgressManager.StartNewProgress( functionHandlePrint );
        // The Print command goes to the print state machine under this sequence's request
        // identifier; its result is what the yield waits for.
        moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.PrintStateMachine, context.RequestIdentifier,
                                                                              this, EventID.Signals.Commands.Print, null );

        context.Yield();  // wait for response...

        // When the result is still pending, the locals and the parameter array are saved and the
        // method returns to be called again at position 1.
        if (context.WaitForResponse( 1 ))
        {
          context.PushObject( signalContainer );
          context.PushObject( functionExecutionProvidedService );
          context.PushObject( succeeded );
          (( object[] )context.SequenceParameters)[ 0 ] = entryActionParameters;
          return;
        }
        context.BreakAfterYield = true;
      }

      // Success and failure both signal the main and the print state machine and pass the
      // ExecutionResult along.
      succeeded = context.ExecutionResult.IsSuccessful();
      if (succeeded)
      {
        // success
        moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.MainStateMachine, context.RequestIdentifier,
                                                                              this, EventID.Signals.Commands.Print.Succeeded, context.ExecutionResult );
        moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.PrintStateMachine, context.RequestIdentifier,
                                                                              this, EventID.Signals.Commands.Print.Succeeded, context.ExecutionResult );
        // The function is finished with success after the state machines have been told, using the
        // handle saved in the field.
        functionExecutionProvidedService.FunctionFinishedNotification( CoDIAException.Success, functionHandlePrint, new OCPFunctionResult() );
      }
      else
      {
        // error
        moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.MainStateMachine, context.RequestIdentifier,
                                                                              this, EventID.Signals.Commands.Print.Failed, context.ExecutionResult );
        moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.PrintStateMachine, context.RequestIdentifier,
                                                                              this, EventID.Signals.Commands.Print.Failed, context.ExecutionResult );

        // On failure the response code is wrapped as the inner exception of a
        // CannotExecuteFunctionException; the cast requires the response code to be an Exception,
        // otherwise it throws InvalidCastException.
        functionExecutionProvidedService.FunctionFinishedNotification( new CannotExecuteFunctionException( "Printing failed", ( Exception )context.ExecutionResult.Result.ResponseCode ), functionHandlePrint, new OCPFunctionResult() );
      }
      // These two cleanup calls run after either outcome, so progress and the service connection
      // are released whether printing succeeded or failed.
      moduleLifetimeManager.ProgressManager.ResetCurrentFunctionService();
      moduleLifetimeManager.StateMachineConnector.DisconnectFunctionExecutionService();

      // Clearing the handle allows the next print to pass the null check at the start of the first
      // run.
      functionHandlePrint = null;
      context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
    }

    /// <summary>
    /// Proxy call 
    /// </summary>
    /// <param name="context">Sequence Context</param>
    [ SequenceImplementationFound() ]
    [ SynchronousExecutionAllowed() ]
    private void Sequence_SavePDF_Proxy( SequenceContext context )
    {
      // Unwraps the original parameter array from the one-element wrapper built by
      // Sequence_SavePDF.
      object[] parameters = ( object[] )context.SequenceParameters;
      Sequence_SavePDF_Impl( context, ( object[] )parameters[ 0 ] );
    }

    /// <summary>
    /// Generic sequence SavePDF method
    /// </summary>
    /// <param name="context">Sequence Context</param>
    /// <param name="entryActionParameters">Further Arguments</param>
    public void Sequence_SavePDF( SequenceContext context, object[] entryActionParameters )
    {
      // Same start pattern as the print and catalog entries, registering the SavePDF proxy.
      SequenceFunction sequenceFunction = new SequenceFunction( Sequence_SavePDF_Proxy );
      if (context == null) context = new SequenceContext();
      if (context.IsDisposed()) throw new ObjectDisposedException( "SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again." );

      context.ContextInformation.SequenceFunction = sequenceFunction;
      CoRoutine.ExecuteSequence( context, new object[] { entryActionParameters } );
    }

    /// <summary>
    /// Call a SavePDF process directly
    /// </summary>
    /// <param name="context">Sequence Context</param>
    /// <param name="entryActionParameters">Further Arguments</param>
    [ SynchronousExecutionAllowed() ]
    private void Sequence_SavePDF_Impl( SequenceContext context, object[] entryActionParameters )
    {
      // SavePDF keeps six locals across a suspension; the pops below run knownError first and
      // signalContainer last, the reverse of the pushes.
      SignalContainer signalContainer = null;
      FunctionExecutionProvidedService functionExecutionProvidedService = null;
      SavePDFParameters arguments = null;
      int argumentCount = 0;
      bool succeeded = false;
      bool knownError = false;

      if (context.ExecutionPosition < 0) throw new ExecutionNotStartedException();
      context.ExecutionState = SequenceContext.SequenceExecutionState.Running;

      // On a resumed call knownError is restored as false, because it is pushed before the failure
      // branch ever computes it.
      if (context.ExecutionPosition != 0)
      {
        // resumed execution: restore the saved state
        knownError = ( bool )context.PopObject();
        succeeded = ( bool )context.PopObject();
        argumentCount = ( int )context.PopObject();
        arguments = ( SavePDFParameters )context.PopObject();
        functionExecutionProvidedService = ( FunctionExecutionProvidedService )context.PopObject();
        signalContainer = ( SignalContainer )context.PopObject();
      }

      // First run only: checks that no SavePDF is running, validates the request, answers it with
      // a new handle and starts the work.
      if (context.ExecutionPosition != 1)
      {
        if (context.ExecutionPosition > 1) throw new ExecutionFinishedException();

        // first execution
        DbC.Require( this, functionHandleSavePDF == null, "SavePDF function handle already initialized!" );
        signalContainer = GetSignalContainer( entryActionParameters );
        DbC.Require( this, signalContainer.Sender is FunctionExecutionProvidedService, "FunctionExecutionProvidedService expected" );
        functionExecutionProvidedService = signalContainer.Sender as FunctionExecutionProvidedService;
        // The request must carry exactly one argument, and it must be a SavePDFParameters; any
        // other type becomes null and fails the next contract.
        DbC.RequireParameterNotNull( this, signalContainer.Arguments );
        argumentCount = signalContainer.Arguments.Length;
        DbC.Require( this, signalContainer.Arguments.Length == 1, "Expected: one argument. Received: " + argumentCount );
        arguments = signalContainer.Arguments[ 0 ] as SavePDFParameters;
        DbC.RequireParameterNotNull( this, arguments );

        // As with Print, the handle is returned before the work starts so a cancel can match it
        // during the save.
        functionHandleSavePDF = new OCPFunctionHandle();
        functionExecutionProvidedService.InvokeFunctionResponse( signalContainer.SignalIdentifier,
                                                                 CoDIAException.Success,
                                                                 functionHandleSavePDF );
        moduleLifetimeManager.ProgressManager.StartNewProgress( functionHandleSavePDF );
        // The SavePDFParameters are forwarded as the signal's payload to the print state machine.
        moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.PrintStateMachine, context.RequestIdentifier,
                                                                              this, EventID.Signals.Commands.SavePDF, arguments );

        context.Yield();  // wait for response...

        // A pending result suspends the sequence after saving its state; otherwise BreakAfterYield
        // is set and the result is handled at once.
        if (context.WaitForResponse( 1 ))
        {
          context.PushObject( signalContainer );
          context.PushObject( functionExecutionProvidedService );
          context.PushObject( arguments );
          context.PushObject( argumentCount );
          context.PushObject( succeeded );
          context.PushObject( knownError );
          (( object[] )context.SequenceParameters)[ 0 ] = entryActionParameters;
          return;
        }
        context.BreakAfterYield = true;
      }

      // The outcome is taken from the ExecutionResult set for this sequence, not from any restored
      // local.
      succeeded = context.ExecutionResult.IsSuccessful();
      if (succeeded)
      {
        // success
        moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.MainStateMachine, context.RequestIdentifier,
                                                                              this, EventID.Signals.Commands.SavePDF.Succeeded, context.ExecutionResult );
        moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.PrintStateMachine, context.RequestIdentifier,
                                                                              this, EventID.Signals.Commands.SavePDF.Succeeded, context.ExecutionResult );
        functionExecutionProvidedService.FunctionFinishedNotification( CoDIAException.Success, functionHandleSavePDF, new OCPFunctionResult() );
      }
      else
      {
        // error
        moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.MainStateMachine, context.RequestIdentifier,
                                                                              this, EventID.Signals.Commands.SavePDF.Failed, context.ExecutionResult );
        moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.PrintStateMachine, context.RequestIdentifier,
                                                                              this, EventID.Signals.Commands.SavePDF.Failed, context.ExecutionResult );
        // Only two failure kinds are expected: a CannotExecuteFunctionException or a
        // FunctionExecutionCanceledException, the latter matching a cancel accepted in
        // ProcessCancel.
        knownError = ((context.ExecutionResult.Result.ResponseCode is CannotExecuteFunctionException) ||
                      (context.ExecutionResult.Result.ResponseCode is FunctionExecutionCanceledException));
        // A known error is passed on unchanged as the finish result, unlike Print, which wraps
        // every failure in a new CannotExecuteFunctionException.
        if (knownError)
        {
          functionExecutionProvidedService.FunctionFinishedNotification( context.ExecutionResult.Result.ResponseCode,
                                                                         functionHandleSavePDF, new OCPFunctionResult() );
        }
        else
        {
          // Any other response code breaks the contract, and no finish notification is sent for
          // the handle on this path.
          DbC.Fail( this, "Expected exceptions are CannotExecuteFunctionException and FunctionExecutionCanceledException.", ( Exception )context.ExecutionResult.Result.ResponseCode );
        }
      }
      // Cleanup runs after both outcomes, as in Print.
      moduleLifetimeManager.ProgressManager.ResetCurrentFunctionService();
      moduleLifetimeManager.StateMachineConnector.DisconnectFunctionExecutionService();

      // Clearing the handle lets the next SavePDF pass the null check on its first run.
      functionHandleSavePDF = null;
      context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
    }

    /// <summary>
    /// Process a cancel request
    /// </summary>
    /// <param name="args">An array with only one element which contains the SignalContainer.</param>
    public void ProcessCancel( object[] args )
    {
      // The cancel request must come from a FunctionExecutionProvidedService and carry exactly one
      // argument, the OCPFunctionHandle of the function to cancel.
      SignalContainer signalContainer = GetSignalContainer( args );
      FunctionExecutionProvidedService functionExecutionProvidedService = signalContainer.Sender as FunctionExecutionProvidedService;
      DbC.RequireParameterNotNull( functionExecutionProvidedService );
      DbC.RequireParameterNotNull( this, signalContainer.Arguments );
      DbC.Require( this, signalContainer.Arguments.Length == 1, "Function handle expected" );
      OCPFunctionHandle functionHandle = signalContainer.Arguments[ 0 ] as OCPFunctionHandle;
      DbC.RequireParameterNotNull( this, functionHandle );

      // The handle is compared with == against each stored field in turn; Close and Initialize are
      // refused with CannotCancelFunctionExecutionException and the refusal is logged.
      if (functionHandle == functionHandleClose)
      {
        Log.Error( this, "Cannot cancel \"Close\" function." );
        functionExecutionProvidedService.CancelResponse( signalContainer.SignalIdentifier, new CannotCancelFunctionExecutionException( "Close function cannot be canceled" ), functionHandle );
      }
      else if (functionHandle == functionHandleInitialize)
      {
        Log.Error( this, "Cannot cancel \"Initialize\" function." );
        functionExecutionProvidedService.CancelResponse( signalContainer.SignalIdentifier, new CannotCancelFunctionExecutionException( "Initialize function cannot be canceled" ), functionHandle );
      }
      else if (functionHandle == functionHandlePrint
        || functionHandle == functionHandleSavePDF)
        // cancellation of printing or savePDF
      {
        // Print and SavePDF cancels are acknowledged with success at once, before the print state
        // machine has reacted; the running sequence then reports its own end through
        // FunctionFinishedNotification.
        functionExecutionProvidedService.CancelResponse( signalContainer.SignalIdentifier, CoDIAException.Success, functionHandle );
        // The Cancel command carries request identifier 0 and no payload, so it does not say
        // whether Print or SavePDF is being cancelled.
        moduleLifetimeManager.StateMachineConnector.SendSignalToStateMachine( StateMachineType.PrintStateMachine,
                                                                              0, this, EventID.Signals.Commands.Cancel, null );
      }
      else
      {
        // A handle matching no stored field, for example one whose function has already finished
        // and had its field cleared, gets an InvalidFunctionHandleException.
        Log.Error( this, "Unknown function handle" );
        functionExecutionProvidedService.CancelResponse( signalContainer.SignalIdentifier, new InvalidFunctionHandleException( "function handle unknown" ), functionHandle );
      }
    }
    #endregion action methods (in alphabetical order)

    #region internal methods
    /// <summary>
    /// Checks the contract in the entry action parameter array and returns a valid SignalContainer object.
    /// </summary>
    /// <param name="args">An array with only one element which contains the SignalContainer which
    /// did contain another array with the provided service event details new service and further arguments.</param>
    /// <returns>A SignalContainer object.</returns>
    private SignalContainer GetSignalContainer( object[] args )
    {
      // Four checks in order: the array is not null, has exactly one element, that element is not
      // null and it is a SignalContainer.
      DbC.RequireParameterNotNull( this, args );
      DbC.Require( this, args.Length == 1, "Wrong arguments array length." );
      DbC.RequireParameterNotNull( this, args[ 0 ] );
      DbC.Require( this, args[ 0 ] is SignalContainer, "Wrong type of call runtime information parameter." );
      // The type check above guarantees the as-cast yields a non-null SignalContainer.
      return args[ 0 ] as SignalContainer;
    }
    #endregion internal methods
  }
}
