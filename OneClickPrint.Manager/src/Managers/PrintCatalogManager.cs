using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services;
using OneClickPrintCatalogService = ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Services.OneClickPrintCatalogService;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Logging;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.Manager.Managers
{
	public class PrintCatalogManager
	{
		private readonly ModuleLifetimeManager moduleLifetimeManager;

		private readonly OneClickPrintConfiguration defaultConfiguration;
		private readonly OneClickPrintConfiguration rootConfiguration;
		
		private List<OneClickPrintCatalogService.OneClickPrintCatalog> catalogs;
		private Hashtable printStatus;

		/// <summary>
		/// Initializes a new instance of the <see cref="PrintCatalogManager"/> class.
		/// </summary>
		/// <param name="moduleLifetimeManager">The module lifetime manager.</param>
		public PrintCatalogManager(ModuleLifetimeManager moduleLifetimeManager)
		{
			this.moduleLifetimeManager = moduleLifetimeManager;
			catalogs = new List<OneClickPrintCatalogService.OneClickPrintCatalog>();
			printStatus = new Hashtable();
			defaultConfiguration = new OneClickPrintConfiguration(true, true, true, true, PrintPageOrientation.Portrait);
			rootConfiguration = new OneClickPrintConfiguration(true, false, true, true, PrintPageOrientation.Portrait);
			
		}

		/// <summary>
		/// Gets the default configuration.
		/// </summary>
		public OneClickPrintConfiguration DefaultConfiguration
		{
			get { return defaultConfiguration; }
		}

		/// <summary>
		/// Gets the root configuration.
		/// </summary>
		public OneClickPrintConfiguration RootConfiguration
		{
			get { return rootConfiguration; }
		}

		/// <summary>
		/// Gets the catalog.
		/// </summary>
		/// <value>The catalog.</value>
		public OneClickPrintCatalogService.OneClickPrintCatalog Catalog
		{
			get;
			private set;
		}

		/// <summary>
		/// Initializes the first catalog.
		/// </summary>
		/// <param name="catalog">The catalog.</param>
		public void InitializeFirstCatalog(OneClickPrintCatalogService.OneClickPrintCatalog catalog)
		{
			DbC.RequireParameterNotNull(catalog);
			DbC.Require(this, this.Catalog == null, "Catalog is already initialized");

			this.Catalog = catalog;

			// Initialize the print status catalog
			OneClickPrintCatalogService.OneClickPrintItem[] items = GetItemsOf(this.Catalog);
			foreach (OneClickPrintCatalogService.OneClickPrintItem item in items)
			{
				this.printStatus[item.PrintItemId] = OneClickPrintCatalogService.PrintStatus.Unknown;
			}
		}

		/// <summary>
		/// Closes the catalog.
		/// </summary>
		public void CloseCatalog()
		{
			DbC.RequireParameterNotNull(this.Catalog);
			this.Catalog = null;
		}

		/// <summary>
		/// Changes the catalog.
		/// </summary>
		/// <param name="moduleId">The module id.</param>
		/// <param name="catalog">The catalog.</param>
		public void ChangeCatalog(int moduleId, OneClickPrintCatalogService.OneClickPrintCatalog catalog)
		{
			// set catalog
			while (catalogs.Count <= moduleId)
			{
				catalogs.Add(null);
			}
            OneClickPrintCatalogService.OneClickPrintCatalog oldCatalog = catalogs[moduleId];
			catalogs[moduleId] = catalog;

			// compare to old catalog
			OneClickPrintCatalogService.OneClickPrintItem[] itemsNotAvailableAnymore = OldItemsNotInNewCatalog(oldCatalog, catalog);

			// remove print status of nonexistent items in the new catalog
			foreach (OneClickPrintCatalogService.OneClickPrintItem removedItem in itemsNotAvailableAnymore)
			{
				printStatus.Remove(removedItem.PrintItemId);
			}           

			// Redraw the complete catalog
		  	List<OneClickPrintCatalogService.OneClickPrintItem> tmpNewItems = new List<OneClickPrintCatalogService.OneClickPrintItem>();
			for (int i = 0; i < catalogs.Count; i++)
			{
				if (i == moduleId)
				{
                    tmpNewItems.AddRange(catalog.RootPrintItem);
				}
				else
				{
                    if (catalogs[i] != null)
                    {
                        tmpNewItems.AddRange(catalogs[i].RootPrintItem);
                    }
				}
			}

            Catalog.RootPrintItem[0] = Catalog.RootPrintItem[0].UpdateChildren(tmpNewItems.ToArray());

			// Initialize the print status catalog
			OneClickPrintCatalogService.OneClickPrintItem[] items = GetItemsOf(catalog);
			foreach (OneClickPrintCatalogService.OneClickPrintItem item in items)
			{
				if (!printStatus.ContainsKey(item.PrintItemId))
				{
					printStatus[item.PrintItemId] = OneClickPrintCatalogService.PrintStatus.Unknown;
				}
			}

			this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.Client.PrintCatalogChangedNotification(
								(OneClickPrintCatalogService.OneClickPrintCatalogHandle)this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.CatalogHandle,
								this.Catalog.Clone() as OneClickPrintCatalogService.OneClickPrintCatalog);
			foreach (OneClickPrintCatalogService.OneClickPrintItem item in items)
			{
				this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.Client.StatusChangedNotification(
					(OneClickPrintCatalogService.OneClickPrintCatalogHandle)this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.CatalogHandle,
					new OneClickPrintCatalogService.OneClickPrintStatus(item.PrintItemId, this.GetPrintStatusOf(item.PrintItemId)));
			}
		}

		/// <summary>
		/// Changes the status.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		/// <param name="status">The status.</param>
		public void ChangeStatus(PrintItemIdentifier identifier, OneClickPrintCatalogService.PrintStatus status)
		{
			DbC.Require(this, printStatus.ContainsKey(identifier), "Cannot change the status. Identifier does not exist");

			printStatus[identifier] = status;
			if (this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.CatalogHandle != null)
			{
				this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.Client.StatusChangedNotification(
						(OneClickPrintCatalogService.OneClickPrintCatalogHandle)this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.CatalogHandle,
						new OneClickPrintCatalogService.OneClickPrintStatus(identifier, status));
			}
		}

		/// <summary>
		/// Changes the configuration.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		/// <param name="configuration">The configuration.</param>
		public void ChangeConfiguration(PrintItemIdentifier identifier, OneClickPrintConfiguration configuration)
		{
			
			DbC.Require(this, printStatus.ContainsKey(identifier), "Cannot change the status. Identifier does not exist");
			OneClickPrintCatalogService.OneClickPrintItem item = GetItem(identifier);
			DbC.Assert(this, item != null, "Cannot change the configuration. Item is unknown.");
			OneClickPrintConfiguration oldConfiguration = item.Configuration;
			OneClickPrintConfiguration newConfiguration = configuration.Clone() as OneClickPrintConfiguration;
			item.Configuration = newConfiguration;
			if (this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.CatalogHandle != null)
			{
				this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.Client.ConfigurationChangedNotification(
						(OneClickPrintCatalogService.OneClickPrintCatalogHandle)this.moduleLifetimeManager.StateMachineConnector.OCPCatalogService.CatalogHandle,
						identifier, newConfiguration);
			}
		}
        /// <summary>
        /// Changes the PrintItem.
        /// </summary>
        /// <param name="item">The PrintItem to change.</param>
        public void ChangePrintItem(OneClickPrintCatalogService.OneClickPrintItem item)
        {
        }
		
		/// <summary>
		/// Finds catalog for the module with the specified id.
		/// </summary>
		/// <param name="moduleId">The module id.</param>
		public OneClickPrintCatalogService.OneClickPrintCatalog OneClickPrintCatalogOfModule(int moduleId)
		{
			DbC.Require(this, moduleId < this.catalogs.Count, "Module id incorrect");
			return this.catalogs[moduleId];
		}

		/// <summary>
		/// Gets the print status of the item with the given identifier.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		public OneClickPrintCatalogService.PrintStatus GetPrintStatusOf(PrintItemIdentifier identifier)
		{
			DbC.Require(this, printStatus.ContainsKey(identifier), "Cannot get the print status. Key is not contained.");
			OneClickPrintCatalogService.PrintStatus status = (OneClickPrintCatalogService.PrintStatus)printStatus[identifier];
			return status;
		}

		/// <summary>
		/// Gets all items of the catalog.
		/// </summary>
		/// <param name="catalog">The catalog.</param>
		public OneClickPrintCatalogService.OneClickPrintItem[] GetItemsOf(OneClickPrintCatalogService.OneClickPrintCatalog catalog)
		{
			OneClickPrintCatalogService.OneClickPrintItem[] returnValue;

			List<OneClickPrintCatalogService.OneClickPrintItem> allItems = new List<OneClickPrintCatalogService.OneClickPrintItem>();
			if (catalog != null)
			{
				foreach (OneClickPrintCatalogService.OneClickPrintItem item in catalog.RootPrintItem)
				{
					allItems.Add(item);
					if (item.Children != null)
					{
						for (int i = 0; i < item.Children.Length; i++)
						{
							OneClickPrintCatalogService.OneClickPrintItem[] childrenItems = GetItemsOf(new OneClickPrintCatalogService.OneClickPrintCatalog(new OneClickPrintCatalogService.OneClickPrintItem[] { item.Children[i] }));
							foreach (OneClickPrintCatalogService.OneClickPrintItem childItem in childrenItems)
							{
								allItems.Add(childItem);
							}
						}
					}
				}
			}

			returnValue = allItems.ToArray();

			return returnValue;
		}


		/// <summary>
		/// Finds the module which holds the print item.
		/// </summary>
		/// <param name="printItemId">The print item id.</param>
		/// <returns>index of module/ -1 for the root item / -2 otherwise</returns>
		public int FindModuleFor(PrintItemIdentifier printItemId)
		{
			int returnValue = -2;

			// first check the root
			if (this.Catalog.RootPrintItem[0].PrintItemId == printItemId)
			{
				returnValue = -1;
			}
			else
			{
				for (int i = 0; i < catalogs.Count; i++)
				{
					if (catalogs[i] == null)
					{
						continue;
					}
					foreach (OneClickPrintCatalogService.OneClickPrintItem rootItem in catalogs[i].RootPrintItem)
					{
						if (this.CatalogContains(printItemId, rootItem))
						{
							returnValue = i;
							break;
						}
					}
					if (returnValue >= 0)
					{
						break; // return value found - break out of the rootItem searching loop
					}
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Determines whether the print item with identifier is a cover page.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		public bool IsCoverPage(PrintItemIdentifier identifier)
		{
			bool returnValue = false;
			if (catalogs != null && catalogs.Count > 0 && catalogs[0] != null && catalogs[0].RootPrintItem != null && catalogs[0].RootPrintItem.Length > 0 && 
				catalogs[0].RootPrintItem[0].Children != null && catalogs[0].RootPrintItem[0].Children.Length > 0)
			{
				if (catalogs[0].RootPrintItem[0].Children[0].Children != null)
				{
					if (catalogs[0].RootPrintItem[0].Children.Length > 0)
					{
						PrintItemIdentifier titlePageId = catalogs[0].RootPrintItem[0].Children[0].PrintItemId;
						returnValue = (identifier == titlePageId);
					}
					else
					{
						Log.Warn(this, "The first module cannot be the title page module. There are no child items.");
						returnValue = false;
					}
				}
				else
				{
					Log.Warn(this, "The first module cannot be the title page module. There are no child items.");
					returnValue = false;    
				}
			}
			else
			{
				Log.Warn(this, "Catalog has not the structure that there could be a title page.");
			}
			return returnValue;
		}

		/// <summary>
		/// Returns the print items had been present in old catalog but are not present in the new catalog, because the module was changed.
		/// </summary>
		/// <param name="oldCatalog">The complete old catalog.</param>
		/// <param name="newCatalog">The complete new catalog.</param>
		private OneClickPrintCatalogService.OneClickPrintItem[] OldItemsNotInNewCatalog(OneClickPrintCatalogService.OneClickPrintCatalog oldCatalog, OneClickPrintCatalogService.OneClickPrintCatalog newCatalog)
		{
			OneClickPrintCatalogService.OneClickPrintItem[] returnValue;

			OneClickPrintCatalogService.OneClickPrintItem[] oldItems = this.GetItemsOf(oldCatalog);
			OneClickPrintCatalogService.OneClickPrintItem[] newItems = this.GetItemsOf(newCatalog);
			ArrayList removedItems = new ArrayList();
			foreach (OneClickPrintCatalogService.OneClickPrintItem oldItem in oldItems)
			{
				bool found = false;
				foreach (OneClickPrintCatalogService.OneClickPrintItem newItem in newItems)
				{
					if (oldItem.PrintItemId == newItem.PrintItemId)
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					removedItems.Add(oldItem);
				}
			}
			returnValue = (OneClickPrintCatalogService.OneClickPrintItem[])removedItems.ToArray(typeof(OneClickPrintCatalogService.OneClickPrintItem));

			return returnValue;
		}

		/// <summary>
		/// Determines whether the specified catalog contains the printItemId.
		/// </summary>
		/// <param name="printItemId">The print item id.</param>
		/// <param name="rootItem">The root item.</param>
		private bool CatalogContains(PrintItemIdentifier printItemId, OneClickPrintCatalogService.OneClickPrintItem rootItem)
		{
			bool returnValue = false;
			if (rootItem.PrintItemId == printItemId)
			{
				returnValue = true;
			}
			else
			{
				if (rootItem.Children != null)
				{
					foreach (OneClickPrintCatalogService.OneClickPrintItem childRootItem in rootItem.Children)
					{
						if (childRootItem.PrintItemId == printItemId)
						{
							returnValue = true;
							break;
						}
						else
						{
							returnValue = this.CatalogContains(printItemId, childRootItem);
							if (returnValue)
							{
								break;
							}
						}
					}
				}
			}
			return returnValue;
		}

		/// <summary>
		/// Gets an item with the given identifier.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		/// <returns></returns>
		private OneClickPrintCatalogService.OneClickPrintItem GetItem(PrintItemIdentifier identifier)
		{
			OneClickPrintCatalogService.OneClickPrintItem returnValue = null;
			returnValue = this.GetItem(identifier, this.Catalog.RootPrintItem);

			return returnValue;
		}

		/// <summary>
		/// Gets an item in the given items tree.
		/// </summary>
		/// <param name="identifier">The identifier.</param>
		/// <param name="rootItems">The root items.</param>
		/// <returns></returns>
		private OneClickPrintCatalogService.OneClickPrintItem GetItem(PrintItemIdentifier identifier, OneClickPrintCatalogService.OneClickPrintItem[] rootItems)
		{
			OneClickPrintCatalogService.OneClickPrintItem returnValue = null;
			foreach (OneClickPrintCatalogService.OneClickPrintItem rootItem in rootItems)
			{
				if (rootItem.PrintItemId == identifier)
				{
					returnValue = rootItem;
					break;
				}
				else
				{
					if (rootItem.Children != null)
					{
						returnValue = this.GetItem(identifier, rootItem.Children);
						if (returnValue != null)
						{
							break;
						}
					}
				}
			}
			return returnValue;
		}
	}
}
