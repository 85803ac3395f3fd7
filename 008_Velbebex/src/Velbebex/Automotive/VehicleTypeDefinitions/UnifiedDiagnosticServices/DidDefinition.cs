/*
 * Parses one DID definition node into fixed settings: name, enabled flag, when the request is
 * sent, physical or functional addressing, the DID number, an optional requested size and the
 * values expected in the response. All parsing happens in the constructor, which reads child nodes
 * by name. It throws VehicleTypeDefinitionInvalidException when a required value is missing or
 * cannot be parsed. Without an Address child node, the definition uses functional addressing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.Automotive.AdvancedConfiguration.Iso15765;
using Velbebex.Automotive.Exceptions;
using Velbebex.Automotive.VehicleTypeDefinitionTrees;
using QuavoRix;
using Velbebex.Automotive.VehicleTypeDefinitionHandling;

namespace Velbebex.Automotive.VehicleTypeDefinitions.UnifiedDiagnosticServices
{
	public class DidDefinition
	{
		#region Private static fields
		/// <summary>
		/// These delimiters are matched after upper-casing, so "and" in any letter case splits the
		/// text, but only with a space on each side.
		/// </summary>
		private static readonly ReadOnlyCollection<String> Separators =
			new[] { ",", " AND ", "&" }.AsReadOnly();
		#endregion


		#region Constructors
		public DidDefinition(NamedNode didDefinitionNode)
		{
			this.AssociatedNode = didDefinitionNode;
			var memberChildNodes = didDefinitionNode.ChildNodes;

			// A missing name becomes an empty string rather than null.
			this.Name = memberChildNodes.GetNodeValue("Name") ?? String.Empty;
			var whenToSendRequestsAsString = memberChildNodes.GetNodeValue("WhenToSendRequests");
			var isEnabledAsString = memberChildNodes.GetNodeValue("Enabled");
			var physicalRequestNode = memberChildNodes["Address"];
			var didValueAsString = memberChildNodes.GetNodeValue("DidValue");
			var requestedDataSizeAsString =
				memberChildNodes.GetNodeValue("SizeOfRequestedDataInBytes");

			this.WhenToSendDidRequest =
				WhenToSendDidRequestFromString(whenToSendRequestsAsString);
			// When the Enabled entry is absent, the definition defaults to enabled.
			this.Enabled = ParsingWithDefaultValue.ToBooleanOrDefault(isEnabledAsString, true);

			// ExtractValuesFromResponse reads AssociatedNode, so that property must be set first.
			// The extraction calls here can throw, which stops construction, so no partly parsed
			// definition is returned.
			this.ValuesInResponse = this.ExtractValuesFromResponse().AsReadOnly();
			this.ExtractPhysicalRequestData(physicalRequestNode);
			this.ExtractDidValue(didValueAsString);
			this.ExtractDataLength(requestedDataSizeAsString);
		}
		#endregion


		#region Public properties
		public NamedNode AssociatedNode { get; }
		public String Name { get; }
		public Boolean Enabled { get; }
		public WhenToSendDidRequest WhenToSendDidRequest { get; }
		public Boolean UsePhysicalRequest { get; private set; }
		/// <summary>
		/// Derived from UsePhysicalRequest, so exactly one of the two modes is true.
		/// </summary>
		public Boolean UseFunctionalRequest => !this.UsePhysicalRequest;
		public Int32 OutgoingRequestAddress { get; private set; }
		public Int32 IncomingResponseAddress { get; private set; }
		public CanIdSize PhysicalRequestCanIdSize { get; private set; }
		public Int32 DidValue { get; private set; }
		/// <summary>
		/// Stays null when the definition gives no size.
		/// </summary>
		public Int32? SizeOfRequestedDataInBytes { get; private set; }
		public ReadOnlyCollection<ValueInDidResponse> ValuesInResponse { get; }
		#endregion


		#region Public methods
		/// <summary>
		/// The text is upper-cased and split, and each part is stripped of characters for which
		/// CharTools.IsNotAToZ holds. The part is then matched against three keywords, and their
		/// flags are OR-ed together. Unknown parts are ignored, and null or no match leaves Never.
		/// For example, "Periodically and when required" yields Periodically | WhenRequired, while
		/// "PeriodicallyAndWhenRequired" stays one part and matches nothing.
		/// </summary>
		public static WhenToSendDidRequest WhenToSendDidRequestFromString(String whenToSendRequestsAsString)
		{
			WhenToSendDidRequest result = WhenToSendDidRequest.Never;

			if (whenToSendRequestsAsString != null)
				foreach (var currentPart in whenToSendRequestsAsString.ToUpperInvariant().Split(Separators.ToArray(), StringSplitOptions.None))
				{
					var currentPartWithLettersRemoved = currentPart.RemoveAllWhere(character => CharTools.IsNotAToZ(character));
					switch (currentPartWithLettersRemoved)
					{
						case "TOCONFIRMVEHICLECONNECTION":
							result |= WhenToSendDidRequest.ToConfirmVehicleConnection;
							break;

						case "PERIODICALLY":
							result |= WhenToSendDidRequest.Periodically;
							break;

						case "WHENREQUIRED":
							result |= WhenToSendDidRequest.WhenRequired;
							break;
					}
				}

			return result;
		}
		#endregion


		#region Private methods
		/// <summary>
		/// An Address node switches to physical addressing and then requires
		/// OutgoingRequestAddress, IncomingResponseAddress and CanIdSize. Without that node, both
		/// addresses stay 0 and the CAN ID size keeps its default.
		/// </summary>
		private void ExtractPhysicalRequestData(NamedNode physicalRequestNode)
		{
			var physicalRequestNodeExists = physicalRequestNode != null;
			this.UsePhysicalRequest = physicalRequestNodeExists;
			if (physicalRequestNodeExists)
			{
				var physicalRequestNodes = physicalRequestNode.ChildNodes;
				var outgoingRequestAddressAsString = 
					physicalRequestNodes.GetNodeValue("OutgoingRequestAddress");
				if (outgoingRequestAddressAsString != null)
				{
					if (!outgoingRequestAddressAsString.TryParseHexOrDecimal(out var value))
						throw new VehicleTypeDefinitionInvalidException("Outgoing request address not understood: " + outgoingRequestAddressAsString + ".");
					this.OutgoingRequestAddress = value;
				}
				else
					throw new VehicleTypeDefinitionInvalidException("Outgoing request address missing.");

				var incomingResponseAddressAsString = 
					physicalRequestNodes.GetNodeValue("IncomingResponseAddress");
				if (incomingResponseAddressAsString != null)
				{
					if (!incomingResponseAddressAsString.TryParseHexOrDecimal(out var value))
						throw new VehicleTypeDefinitionInvalidException("incoming response address not understood: " + incomingResponseAddressAsString + ".");
					this.IncomingResponseAddress = value;
				}
				else
					throw new VehicleTypeDefinitionInvalidException("Incoming response address missing.");

				var canIdSizeAsString = physicalRequestNodes.GetNodeValue("CanIdSize");
				if (canIdSizeAsString != null)
				{
					if (!ConfigurationValueConversion.TryParseCanIdSize(canIdSizeAsString, out var value))
						throw new VehicleTypeDefinitionInvalidException("CAN ID size not understood: " + canIdSizeAsString + ".");
					// Both parses successfully but is rejected, because a physical request must
					// use one identifier size.
					if (value == CanIdSize.Both)
						throw new VehicleTypeDefinitionInvalidException("CAN ID size not suitable: " + canIdSizeAsString + ".");
					this.PhysicalRequestCanIdSize = value;
				}
				else
					throw new VehicleTypeDefinitionInvalidException("CAN ID size missing.");
			}
		}

		/// <summary>
		/// The DID value is required and has no fallback, unlike the data size.
		/// </summary>
		private void ExtractDidValue(String didValueAsString)
		{
			if (didValueAsString != null)
			{
				if (!didValueAsString.TryParseHexOrDecimal(out var value))
					throw new VehicleTypeDefinitionInvalidException("DID value not understood: " + didValueAsString + ".");
				this.DidValue = value;
			}
			else
				throw new VehicleTypeDefinitionInvalidException("DID value missing");
		}

		private void ExtractDataLength(String lengthOfDataAsString)
		{
			// The size is optional and stays null when absent, but a value that is present and
			// fails to parse still throws.
			this.SizeOfRequestedDataInBytes = null;
			if (lengthOfDataAsString != null)
			{
				if (!lengthOfDataAsString.TryParseHexOrDecimal(out var value))
					throw new VehicleTypeDefinitionInvalidException("Size of request data in bytes not understood: " + lengthOfDataAsString + ".");
				this.SizeOfRequestedDataInBytes = value;
			}
		}

		private List<ValueInDidResponse> ExtractValuesFromResponse()
		{
			// Nodes that are NodeWithValue are excluded, so only structured ValueInResponse
			// entries become ValueInDidResponse objects, kept in the order returned.
			var valueInResponseNodes =
				this.AssociatedNode.GetNodesWithPath("DidDefinition\\ValueInResponse", true)
					.Where(node => node is NodeWithValue == false).ToArray();
			var result = new List<ValueInDidResponse>(valueInResponseNodes.Length);

			foreach (var currentValueInResponseNode in valueInResponseNodes)
			{
				var currentValueInResponse = new ValueInDidResponse(currentValueInResponseNode);
				result.Add(currentValueInResponse);
			}

			return result;
		}
		#endregion
	}
}
