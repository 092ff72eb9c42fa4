using System;
using System.Collections;

using CoDIA.BasicDataTypes;

using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Logging;

using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService.TitlePage;

using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.AsynchronousExecution.Implementation;
using CoDIA.Infrastructure.Localization;
using System.ComponentModel;


namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.TitlePage.Managers
{
    /// <summary>
    /// Manages elements of the print catalog and provides interface for accessing and managing 
    /// details of the title page print catalog.
    /// </summary>
    internal class PrintCatalogManager
    {
        #region ------[0.00]--Constructor and Basic object functions-------
        public PrintCatalogManager(TitlePageDataManager titlePageDataManager)
        {
            DbC.RequireParameterNotNull(this, titlePageDataManager);

            this.titlePageDataManager = titlePageDataManager;
            this.initializationStatus = new Hashtable();
            this.currentStatus = new Hashtable();
            this.closeSequenceIdentifier = new Hashtable();

            this.isInitialized = false;
        }
        #endregion
        #region ------[2.00]--Delegates and Events--------------------------

        /// <summary>
        /// Type of the delegate that is being called whenever the content of a print catalog 
        /// is changed.
        /// The new print catalog is passed as the first parameter.
        /// </summary>
        internal delegate void PrintCatalogChangedHandler(OneClickPrintCatalog printCatalog);
        internal event PrintCatalogChangedHandler PrintCatalogChanged;

        /// <summary>
        /// Type of the delegate that is being called whenever the printing status of any print item
        /// in the print catalog is changed.
        /// The first parameter is the print item Id, the second parameter is the new status.
        /// </summary>
        internal delegate void PrintItemStatusChangedHandler(PrintItemIdentifier printItemId, PrintStatus status);
        internal event PrintItemStatusChangedHandler PrintItemStatusChanged;

        /// <summary>
        /// Type of the delegate that is being called whenever the configuration of the print item
        /// in the print catalog is changed.
        /// The first parameter is the print item Id, the second parameter is the new configuration.
        /// </summary>
        internal delegate void ConfigurationChangedHandler(PrintItemIdentifier printItemId, OneClickPrintConfiguration configuration);
        internal event ConfigurationChangedHandler ConfigurationChanged;
        #endregion
        #region ------[3.00]--Properties------------------------------------
        /// <summary>
        /// Returns one value denoting if the objects had been previously successfully initialized.
        /// </summary>
        public bool IsInitialized
        {
            get { return this.isInitialized; }
        }

        /// <summary>
        /// Returns the cover page print cataglog entry.
        /// This property if valid only if the object has been successfully initialized.
        /// </summary>
        public OneClickPrintItem CoverPageItem
        {
            get 
            {
                DbC.Require(this, this.printCatalog != null, "The print catalog is not initialized yet. Please call InitializePrintCatalog function first.");
                DbC.Require(this, printCatalog.RootPrintItem != null, "Root print item is not initialized.");
                DbC.Require(this, printCatalog.RootPrintItem.Length == 1, "One root print item expected.");
                DbC.Require(this, printCatalog.RootPrintItem[0].Children.Length == 2, "print items are not initialized.");

                return printCatalog.RootPrintItem[0].Children[(int)Enumerations.ChildIndex.CoverPageItem];                  
            }
        }

        /// <summary>
        /// Returns the signature page print cataglog entry.
        /// This property if valid only if the object has been successfully initialized.
        /// </summary>
        public OneClickPrintItem SignaturePageItem
        {
            get
            {
                DbC.Require(this, this.printCatalog != null, "The print catalog is not initialized yet. Please call InitializePrintCatalog function first.");
                DbC.Require(this, printCatalog.RootPrintItem != null, "Root print item is not initialized.");
                DbC.Require(this, printCatalog.RootPrintItem.Length == 1, "One root print item expected.");
                DbC.Require(this, printCatalog.RootPrintItem[0].Children.Length == 2, "print items are not initialized.");

                return printCatalog.RootPrintItem[0].Children[(int)Enumerations.ChildIndex.SignaturePageItem];
            }
        }

        internal OneClickPrintCatalog PrintCatalog
        {
            get 
            {
                DbC.Require(this, this.printCatalog != null, "The print catalog is not initialized yet. Please call InitializePrintCatalog function first.");

                return this.printCatalog; 
            }
        }
        #endregion
        #region ------[4.00]--Public business logic--------------------------
        #region ------[4.01]--Auxiliary--------------------------------------

        /// <summary>
        /// Returns true if the element with passed identifier is cover page item.
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        public bool IsCoverPage(PrintItemIdentifier identifier)
        {
            DbC.Require(this, this.IsInitialized, "PrintCatalogManager is notinitialized");
            DbC.RequireParameterNotNull(this, this.printCatalog);
            DbC.RequireParameterNotNull(this, this.printCatalog.RootPrintItem);
            DbC.Require(this, this.printCatalog.RootPrintItem.Length == 1, "One root print item expected.");
            DbC.Require(this, this.printCatalog.RootPrintItem[0].Children.Length == 2, "2 children expected: cover page and title page");

            return printCatalog.RootPrintItem[0].Children[(int)Enumerations.ChildIndex.CoverPageItem].PrintItemId == identifier;
        }

        /// <summary>
        /// Returns true if the element with passed identifier is signature page item.
        /// </summary>
        /// <param name="identifier"></param>
        /// <returns></returns>
        public bool IsSignaturePage(PrintItemIdentifier identifier)
        {
            DbC.Require(this, this.IsInitialized, "PrintCatalogManager is notinitialized");
            DbC.RequireParameterNotNull(this, this.printCatalog);
            DbC.RequireParameterNotNull(this, this.printCatalog.RootPrintItem);
            DbC.Require(this, this.printCatalog.RootPrintItem.Length == 1, "One root print item expected.");
            DbC.Require(this, this.printCatalog.RootPrintItem[0].Children.Length == 2, "2 children expected: cover page and title page");

            return printCatalog.RootPrintItem[0].Children[(int)Enumerations.ChildIndex.SignaturePageItem].PrintItemId == identifier;
        }

        #endregion
        #region ------[4.02]--Print catalog----------------------------------

        /// <summary>
        /// Initializes the print catalog for the title page print functionality.
        /// In the case of the successfull execution, IsInitialized property becomes true.
        /// </summary>
        internal void InitializePrintCatalog()
        {
            OneClickPrintItem[] childItems = new OneClickPrintItem[2];

            // cover page: ---------------------------------------------
            LocalizedString displayName;
            LocalizedString displayDescription;
            OneClickPrintConfiguration initialCoverPageConfiguration;

            OneClickPrintItem printItemCoverPage;
            displayName = new LocalizedString("TitlePage", "CoverSheetName", 
                "4c630d44-251c-4f80-828d-dcc3b71aeb53", "Cover sheet",	"Declares name for print catalog child cover sheet." );
            displayDescription = new LocalizedString("TitlePage", "CoverSheetDescription", 
                "462349e8-0a7c-41a1-a776-212366b136c6", "Prints cover sheet",	"Description for print catalog child cover sheet." );

            initialCoverPageConfiguration = new CoverPageConfiguration(
                true, true, true, true, PrintPageOrientation.Portrait      // these are default values 
            );
            // these are actual values from the registry
            titlePageDataManager.LoadFromRegistry( initialCoverPageConfiguration as CoverPageConfiguration );

            printItemCoverPage =
                new OneClickPrintItem(displayName, displayDescription, initialCoverPageConfiguration, null);
            childItems[0] = printItemCoverPage;

            this.currentStatus[printItemCoverPage.PrintItemId] = PrintStatus.Unknown;


            // signature page: ----------------------------------------
            OneClickPrintItem printItemSignaturePage;
            displayName = new LocalizedString("TitlePage", "SignatureSheetName", 
                "893e8fe3-fb3c-409d-94ff-9256bd69b62b", "Signature sheet",	"Declares name for print catalog child signature sheet." );
            displayDescription = new LocalizedString("TitlePage", "SignatureSheetDescription", 
                "036547dc-643c-4ea0-8c66-5fd6e213cdfb", "Prints signature sheet",	"Description for print catalog child signature sheet." );

            OneClickPrintConfiguration initialSignatureConfiguration = 
                new OneClickPrintConfiguration(true, true, true, true,
                PrintPageOrientation.Portrait      // these are default values 
            );	

            printItemSignaturePage =
                new OneClickPrintItem(displayName, displayDescription, initialSignatureConfiguration, null);
            childItems[1] = printItemSignaturePage;

            this.currentStatus[printItemSignaturePage.PrintItemId] = PrintStatus.Unknown;


            // root catalog item: Device parameters: -------------------
            OneClickPrintItem printItemDeviceParameters;
            displayName = new LocalizedString("TitlePage", "PrintCatalogName", 
                "9bda3939-c591-44b6-9f9c-b2e508d5a0c7", "Title page", "Declares name for print catalog entry.");
            displayDescription = new LocalizedString("TitlePage", "PrintCatalogDescription", 
                "8be28739-2cc2-4e0f-8c1e-62aa270deab2", "Prints cover sheet and signature sheet",	
                "Description for device parameters print catalog item." );

            initialCoverPageConfiguration = new OneClickPrintConfiguration(
                true, false, true, true, PrintPageOrientation.Portrait
            );	

            printItemDeviceParameters = new OneClickPrintItem(displayName, displayDescription, initialCoverPageConfiguration, childItems);
            this.currentStatus[printItemDeviceParameters.PrintItemId] = PrintStatus.Unknown;

            // init print catalog:
            printCatalog = new OneClickPrintCatalog(new OneClickPrintItem[] { printItemDeviceParameters });

            this.isInitialized = true;

            PrivateRaisePrintCatalogChangedEvent();
        }
        #endregion

        #region ------[4.03]--Close the heap management----------------------------------
        /// <summary>
        /// Closes all resources used by the printing mananager.
        /// After that <see cref="IsInitialized"/> becomes false.
        /// </summary>
        /// <param name="context"><see cref="SequenceContext"/> object that identifies this
        /// sequence request</param>   
        internal void Sequence_ClosePrintCatalog(SequenceContext context)
        {
            SequenceFunction thisSequence = new SequenceFunction(Sequence_ClosePrintCatalog_Proxy_a7cb139b);
            if (context == null) context = new SequenceContext();
            if (context.IsDisposed()) throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            context.ContextInformation.SequenceFunction = thisSequence;
            object[] sequenceParameters = new object[]{
            };

            CoRoutine.ExecuteSequence(context, sequenceParameters);
        }


        /// <summary>
        /// Proxy for executing a sequence that closes resources used by the printing mananager.
        /// After that <see cref="IsInitialized"/> becomes false.
        /// </summary>
        /// <param name="context"><see cref="SequenceContext"/> object passed as the first parameter</param>     
        [SequenceImplementationFound]
        private void Sequence_ClosePrintCatalog_Proxy_a7cb139b(SequenceContext context)
        {
            object[] sequenceParameters = context.SequenceParameters;
            Sequence_ClosePrintCatalog_Impl_a7cb139b(context);
        }


        private void Sequence_ClosePrintCatalog_Impl_a7cb139b(SequenceContext context)
        {
            if (context.ExecutionPosition < 0)
                throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionNotStartedException();

            context.ExecutionState = SequenceContext.SequenceExecutionState.Running;
            // loop context.

            OneClickPrintItem[] printItems = null;
            int i = 0;
            OneClickPrintItem printItem = null;

            if (context.ExecutionPosition != 0)
            {
                printItem = ((OneClickPrintItem)((object)context.PopObject()));
                i = ((int)((object)context.PopObject()));
                printItems = ((OneClickPrintItem[])((object)context.PopObject()));
            }

            if (context.ExecutionPosition > 1)
                throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();

            if (context.ExecutionPosition == 1)
            {
                // resume after the closing of the child item
                i++;
            }
            else
            {
                this.isInitialized = false;

                printItems = printCatalog.RootPrintItem;
                i = 0;
            }

            for (; i < printItems.Length; i++)
            {
                printItem = printItems[i];

                // initiate sequence
                Sequence_ClosePrintCatalog(context.NewChild(), printItem);

                context.Yield();
                if (context.WaitForResponse(1))
                {
                    // end async execution
                    context.PushObject(printItems);
                    context.PushObject(i);
                    context.PushObject(printItem);
                    return;
                }

                context.BreakAfterYield = true;
            }

            printCatalog = null;
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }
        #endregion
        #region ------[4.04]--Print catalog management-----------------------

        /// <summary>
        /// Resets the print status of the printItemId item to the initial value.
        /// </summary>
        /// <param name="printItemId">Identifier of the print item object</param>        
        internal void ResetStatus(PrintItemIdentifier printItemId)
        {
            this.currentStatus[printItemId] = this.initializationStatus[printItemId];

            PrivateRaisePrintItemStatusChangedEvent(printItemId);
        }

        /// <summary>
        /// Applies new configuration to the print item and all its children.
        /// For children this function applies the new configuration only in the case of 
        /// desrepancy between the old and the new configuration.
        /// </summary>
        /// <param name="printItem">Print item to be changed.</param>        
        /// <param name="configuration">New configuration that is to be applied.</param>
        /// <remarks>
        /// This function internally uses Clone() member function. In order to clone the derived class
        /// which has additional data, the Clone() function must be overriden in that class.
        /// </remarks>
        internal void ApplyConfiguration(OneClickPrintItem printItem, OneClickPrintConfiguration configuration)
        {
            DbC.RequireParameterNotNull(this, printItem);
                      
            OneClickPrintConfiguration oldConfiguration = printItem.Configuration;
            
            // Cloning the configuration to avoid memory management and
            // tidiness problems. In the nutshell, we operate a deep
            // copy of the configuration.
            printItem.Configuration = configuration.Clone() as OneClickPrintConfiguration;

            // cover page item handling:
            if (printItem.Configuration is CoverPageConfiguration)
            {
                titlePageDataManager.SaveToRegistry( printItem.Configuration as CoverPageConfiguration );
            }

            // throw ConfigurationChanged event.
            PrivateRaiseConfigurationChangedEvent(printItem);

            foreach (OneClickPrintItem childItem in printItem.Children)
            {
                // clone the current configuration
                OneClickPrintConfiguration childConfiguration=null;

                if (childItem.Configuration is CoverPageConfiguration)
                {
                    childConfiguration = childItem.Configuration.Clone() as CoverPageConfiguration;
                }
                else {
                    childConfiguration = childItem.Configuration.Clone() as OneClickPrintConfiguration;
                }

                // now update only props that are changed
                if (oldConfiguration.IsEnabled != configuration.IsEnabled)
                {
                    childConfiguration.IsEnabled = configuration.IsEnabled;
                }

                if (oldConfiguration.IsSelected != configuration.IsSelected)
                {
                    childConfiguration.IsSelected = configuration.IsSelected;                    
                }

                if (oldConfiguration.HasColors != configuration.HasColors)
                {
                    childConfiguration.HasColors = configuration.HasColors;
                }

                if (oldConfiguration.PrintPageOrientation != configuration.PrintPageOrientation)
                {
                    childConfiguration.PrintPageOrientation = configuration.PrintPageOrientation; 
                }

                if (oldConfiguration.IsPrintable != configuration.IsPrintable)
                {
                    childConfiguration.IsPrintable = configuration.IsPrintable;
                }

                // apply cloned and modified configuration:                
                ApplyConfiguration(childItem, childConfiguration);
            }

            // if any child becomes selected, then root item becomes selected:            
            if (printItem == CoverPageItem || printItem == SignaturePageItem ) // child handling
            {
                if (printCatalog.RootPrintItem[0].Configuration.IsSelected != printItem.Configuration.IsSelected)
                {
                    if (printItem.Configuration.IsSelected)
                    {
                        printCatalog.RootPrintItem[0].Configuration.IsSelected = true;
                        PrivateRaiseConfigurationChangedEvent( printCatalog.RootPrintItem[0]);
                    }                    
                }
            }             
        }

        /// <summary>
        /// Sets the initialization status to a particular print item
        /// and modifies the current status at once.
        /// </summary>
        /// <param name="printItemId">Print item Id</param>
        /// <param name="status">Initialization status to be set</param>        
        internal void SetInitializationResult(PrintItemIdentifier printItemId, PrintStatus status)
        {
            initializationStatus[printItemId] = status;
            SetStatus(printItemId, status);
        }

        /// <summary>
        /// Sets the print status to a particular print initem
        /// without modifying the initial configuration.
        /// </summary>
        /// <param name="printItemId">Print item Id</param>
        /// <param name="status">Status to be set</param>
        internal void SetStatus(PrintItemIdentifier printItemId, PrintStatus status)
        {
            this.currentStatus[printItemId] = status;

            PrivateRaisePrintItemStatusChangedEvent(printItemId);
        }
        #endregion
        #region ------[4.05]--Printing---------------------------------------

        /// <summary>
        /// Closes the specified print item and all its children.
        /// If the print item is still being prepared or printed, the sequence waits
        /// until its status changes before it is marked as ready to be closed.
        /// </summary>
        /// <param name="context"><see cref="SequenceContext"/> object that identifies this
        /// sequence request</param>
        /// <param name="printItem">Print item to be closed</param>        
        private void Sequence_ClosePrintCatalog(SequenceContext context, OneClickPrintItem printItem)
        {
            SequenceFunction thisSequence = new SequenceFunction(this.Sequence_ClosePrintCatalog_Proxy_eea32a76);
            if (context == null) context = new SequenceContext();
            if (context.IsDisposed()) throw new ObjectDisposedException("SequenceContext", "Sequence execution is already finished and SequenceContext object is disposed. Re-create the SequenceContext object or set it to null to start sequence again.");
            context.ContextInformation.SequenceFunction = thisSequence;
            object[] sequenceParameters = new object[] {
                printItem
            };

            CoRoutine.ExecuteSequence(context, sequenceParameters);
        }

        /// <summary>
        /// Proxy for executing a sequence that closes the specified print item.
        /// </summary>
        /// <param name="context"><see cref="SequenceContext"/> object passed as the first parameter</param>     
        [SequenceImplementationFound]
        private void Sequence_ClosePrintCatalog_Proxy_eea32a76(SequenceContext context)
        {
            object[] sequenceParameters = context.SequenceParameters;
            Sequence_ClosePrintCatalog_Impl_eea32a76(context, ((OneClickPrintItem)(sequenceParameters[0])));
        }


        private void Sequence_ClosePrintCatalog_Impl_eea32a76(SequenceContext context, OneClickPrintItem printItem)
        {
            if (context.ExecutionPosition < 0)
                throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionNotStartedException();

            context.ExecutionState = SequenceContext.SequenceExecutionState.Running;
            // loop context.

            OneClickPrintItem[] printItems = null;
            int i = 0;
            OneClickPrintItem childItem = null;
            SequenceContext newContext = null;
            bool doParentWaiting = false;

            if (context.ExecutionPosition != 0)
            {
                doParentWaiting = ((bool)((object)context.PopObject()));
                newContext = ((SequenceContext)((object)context.PopObject()));
                childItem = ((OneClickPrintItem)((object)context.PopObject()));
                i = ((int)((object)context.PopObject()));
                printItems = ((OneClickPrintItem[])((object)context.PopObject()));
            }

            if (context.ExecutionPosition > 2)
                throw new CoDIA.Infrastructure.AsynchronousExecution.Implementation.ExecutionFinishedException();

            if (context.ExecutionPosition != 2)
            {
                if (context.ExecutionPosition == 1)
                {
                    // resume after the closing of the child item
                    i++;
                }
                else
                {
                    printItems = printItem.Children;
                    i = 0;
                }

                for (; i < printItems.Length; i++)
                {
                    childItem = printItems[i];

                    newContext = new SequenceContext(context);
                    // initiate subsequence
                    Sequence_ClosePrintCatalog(newContext, childItem);

                    context.Yield();
                    if (context.WaitForResponse(1))
                    {
                        // end async execution
                        context.PushObject(printItems);
                        context.PushObject(i);
                        context.PushObject(childItem);
                        context.PushObject(newContext);
                        context.PushObject(doParentWaiting);
                        ((object[])(context.SequenceParameters))[0] = printItem;
                        return;
                    }

                    context.BreakAfterYield = true;
                }

                doParentWaiting =
                    ((PrintStatus)currentStatus[printItem.PrintItemId] == PrintStatus.Preparing) ||
                    ((PrintStatus)currentStatus[printItem.PrintItemId] == PrintStatus.Printing);


                if (doParentWaiting)
                {
                    // register wait event
                    this.PrintItemStatusChanged += new PrintItemStatusChangedHandler(PrintCatalogManager_PrintItemStatusChanged);
                    closeSequenceIdentifier[printItem.PrintItemId] = context.RequestIdentifier;

                    // wait until something else changed the status.
                    context.Yield();
                    if (context.WaitForResponse(2))
                    {
                        // end async execution
                        context.PushObject(printItems);
                        context.PushObject(i);
                        context.PushObject(childItem);
                        context.PushObject(newContext);
                        context.PushObject(doParentWaiting);
                        ((object[])(context.SequenceParameters))[0] = printItem;
                        return;
                    }

                    context.BreakAfterYield = true;
                }
            }

            if (doParentWaiting)
            {
                this.PrintItemStatusChanged -= new PrintItemStatusChangedHandler(PrintCatalogManager_PrintItemStatusChanged);
            }

            SetStatus(printItem.PrintItemId, PrintStatus.ReadyToBeClosed);
            context.ExecutionState = SequenceContext.SequenceExecutionState.Finished;
        }
        #endregion
        #endregion

        #region ------[4.06]--Internal declarations--------------------------
        private void PrivateRaisePrintItemStatusChangedEvent(PrintItemIdentifier printItemId)
        {
            if (this.PrintItemStatusChanged != null)
            {
                this.PrintItemStatusChanged(printItemId, ((PrintStatus)currentStatus[printItemId]));
            }
        }

        private void PrivateRaisePrintCatalogChangedEvent()
        {
            if (this.PrintCatalogChanged != null)
            {
                this.PrintCatalogChanged(printCatalog);
            }
        }

        private void PrivateRaiseConfigurationChangedEvent(OneClickPrintItem printItem)
        {
            if (this.ConfigurationChanged != null)
            {
                this.ConfigurationChanged(printItem.PrintItemId, printItem.Configuration);
            }
        }

        private void PrintCatalogManager_PrintItemStatusChanged(PrintItemIdentifier printItemId, PrintStatus status)
        {
            if( ( status == PrintStatus.SuccessfullyPrinted || status == PrintStatus.Failure  || status == PrintStatus.SuccessfullyClosed )
                && closeSequenceIdentifier[printItemId] != null )
            {
                CoRoutine.ContinueSequence((int)closeSequenceIdentifier[printItemId]);
            }
        }
        #endregion
        #region ------[5.00]--Private elements------------------------------

        private TitlePageDataManager titlePageDataManager;

        /// <summary>
        /// We keep a reference to the print catalog here.
        /// </summary>
        OneClickPrintCatalog printCatalog;

        /// <summary>
        /// Initialization status of each print item
        /// </summary>
        Hashtable initializationStatus;

        /// <summary>
        /// Current status of each print item
        /// </summary>
        Hashtable currentStatus;

        /// <summary>
        /// Defines whether the object has previously been successfully initialized
        /// </summary>
        bool isInitialized;

        Hashtable closeSequenceIdentifier;
        #endregion
    }
}
