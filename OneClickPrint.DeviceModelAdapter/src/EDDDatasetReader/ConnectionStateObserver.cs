/*
 * Subscribes to two device data items through a subscription server and turns the published
 * connection state into the CanCommunicate flag and the Abort event. Initialize must supply the
 * server and client before the Open sequence subscribes. The Close sequence unsubscribes and
 * resets the id so that the observer can be started again. Notifications arrive through the
 * client's Published event, and only a change from able to unable to communicate raises Abort.
 */
using System;

using CoDIA.Infrastructure.AsynchronousExecution;
using CoDIA.Infrastructure.DesignByContract;
using CoDIA.Infrastructure.Logging;
using CoDIA.Services.Application.DataAccess;
using CoDIA.Services.Application.DataAccess.BaseSubscriptionService;
using CoDIA.Services.Implementation.Clients.Application.DataAccess.BaseSubscriptionService;
using BaseSubscriptionClientData = CoDIA.Services.Implementation.Clients.Application.DataAccess.BaseSubscriptionService.BaseSubscriptionClientData;
using CoDIA.Extension.DataTypes;

namespace ZenbeFen.Components.CoDIABased.EH.OneClickPrint.DeviceModelAdapter.EDDDatasetReader
{
	/// <summary>
	/// Public class <c>ConnectionStateObserver</c>.
	/// </summary>
	public class ConnectionStateObserver
	{
		#region Events

		/// <summary>
		/// Subscribers are called with no arguments, so they learn only that communication was
		/// lost, not which state caused it.
		/// </summary>
		public delegate void AbortDelegate();
		public event AbortDelegate Abort;

		#endregion

		#region c'tor

		public ConnectionStateObserver()
		{
			// -1 marks the observer as not subscribed; the Open sequence asserts this value, so
			// starting twice without Close fails.
			subscriptionId = -1;

			// Starting at true lets the first Offline report count as a transition and raise
			// Abort.
			CanCommunicate = true;
		}

		#endregion

		#region Properties

		public bool CanCommunicate
		{
			get;
			private set;
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Only stores the references; both sequences require these members to be non-null, so this
		/// must run first.
		/// </summary>
		public void Initialize(IBaseSubscriptionServer subscriptionServer, BaseSubscriptionClient subscriptionClient)
		{
			baseSubscriptionServer = subscriptionServer;
			baseSubscriptionClient = subscriptionClient;
		}

		[SequenceImplementation("7f4fca2f-292f-4899-9025-c9c41f04a0e7", "Open")]
		public void Sequence_StartObserveConnectionState(SequenceContext context)
		{
			context.AutoHandleDefinedException(() =>
				{
					DbC.RequireMemberNotNull(this,
						baseSubscriptionServer,
						baseSubscriptionClient);
					DbC.Assert(this, subscriptionId == -1, "observer already started");

					// The integer paired with each path comes back as ClientReference in published
					// data and is matched against MyClientRef in BaseSubscriptionClientPublished.
					DataReference[] requestedItems = new DataReference[]
					{
						new DataReference(@"CS.HI.1100.2023155/CommunicationInformation_CommunicationEnabled_T", (int)MyClientRef.CommunicationEnabled),
						new DataReference(@"CS.HI.230.2083812/CommunicationInformation_ConnectionState_T", (int)MyClientRef.ConnectionState),
					};

					context.Run(
						out BaseSubscriptionClientData.SubscribeResponse response,
						baseSubscriptionServer.SubscribeRequest, context.RequestIdentifier, requestedItems);

					DbC.Assert(this, context.ExecutionResult.IsSuccessful(), "could not successful subscribe: " + requestedItems[0]);

					subscriptionId = response.SubscriptionId;
					baseSubscriptionClient.Published += BaseSubscriptionClientPublished;
				});
		}

		[SequenceImplementation("a459b2d4-eaf3-40d6-8eb6-45eed5f23c2c", "Close")]
		public void Sequence_StopObserveConnectionState(SequenceContext context)
		{
			DbC.RequireMemberNotNull(this, baseSubscriptionServer, baseSubscriptionClient);

			// Detached before unsubscribing, so notifications stop reaching this observer while
			// the subscription is removed.
			baseSubscriptionClient.Published -= BaseSubscriptionClientPublished;

			context.Run(
				out BaseSubscriptionClientData.UnsubscribeResponse response,
				baseSubscriptionServer.UnsubscribeRequest,
				context.RequestIdentifier, subscriptionId);

			DbC.Assert(this, context.ExecutionResult.IsSuccessful(), "could not successful unsubscribe SubscriptionId: " + subscriptionId);

			// Resetting lets a later Open pass its not-started assertion.
			subscriptionId = -1;
		}

		#endregion

		#region Private Members

		private IBaseSubscriptionServer baseSubscriptionServer;

		private BaseSubscriptionClient baseSubscriptionClient;

		private int subscriptionId;

		private enum MyClientRef
		{
			CommunicationEnabled = 0,
			ConnectionState = 1,
		}

		/// <summary>
		/// Abort fires only on a true-to-false change. For example, Offline followed by
		/// NotAvailable raises it once, and it can fire again only after Online has set the flag
		/// back to true.
		/// </summary>
		private void SetCanCommunicate(bool value)
		{
			bool oldState = CanCommunicate;

			CanCommunicate = value;

			if (oldState && !CanCommunicate)
			{
				// No handler may be attached, so the event is checked before it is raised.
				if (Abort != null)
				{
					Abort();
				}
			}
		}

		private void BaseSubscriptionClientPublished(int subscriptionId, SubscriptionData[] data)
		{
			foreach (var item in data)
			{
				// Unchanged values and items flagged not applicable are skipped, so a repeated
				// state causes no action.
				if (item.ValueChanged && !item.Flags.IsNotApplicable)
				{
					switch (item.ClientReference)
					{
						case (int)MyClientRef.CommunicationEnabled:
							break;

						case (int)MyClientRef.ConnectionState:
							EConnectionState connectionState = (item.Value as IConnectionStateDataType).Value;

							switch (connectionState)
							{
								case EConnectionState.Online:
									SetCanCommunicate(true);
									break;
								// These warning and restriction states keep the current flag, so
								// they neither abort nor restore communication.
								case EConnectionState.OnlineCompatibilityWarning:
								case EConnectionState.OnlineFeatureRestriction:
								case EConnectionState.OnlineConfigurationWarning:
									break;
								// All three states count as a loss of communication.
								case EConnectionState.Offline:
								case EConnectionState.NotAvailable:
								case EConnectionState.OnlineCompatibilityError:
									Log.Warn(this, "cancel print due to new connection state: " + connectionState);
									SetCanCommunicate(false);
									break;
								default:
									DbC.Fail(this, "unknown connection state: " + connectionState);
									break;
							}
							break;

						default:
							DbC.Fail(this, "unknown clientRef: " + item.ClientReference);
							break;
					}
				}
			}
		}

		#endregion
	}
}
