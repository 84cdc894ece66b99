/*
 * Holds order details as optional strings and two timestamps, built from or written to child
 * elements of the same names. Each absent child reads as null. Each null property is left out when
 * writing, because XmlUtils returns null for it and LINQ to XML skips null content.
 */
using Cyrinor.ECGXmlLibrary.Utils;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Cyrinor.ECGXmlLibrary
{
	public class OrderInformation : Model
	{
		public string OrderNumber { get; set; }
		public string AccessionNumber { get; set; }
		public string MailboxCode { get; set; }
		public string OrderStore { get; set; }
		public string OrderDescription { get; set; }
		public string OrderId { get; set; }
		public string OrderSecondId { get; set; }
		public string VisitNumber { get; set; }
		public DateTime? ScheduledDateTime { get; set; }
		public DateTime? ExpirationDateTime { get; set; }


		public OrderInformation() { }

		#region XElement
		internal OrderInformation(XElement source)
		{
			OrderNumber = source.Element("OrderNumber").GetString();
			AccessionNumber = source.Element("AccessionNumber").GetString();
			MailboxCode = source.Element("MailboxCode").GetString();
			OrderStore = source.Element("OrderStore").GetString();
			VisitNumber = source.Element("VisitNumber").GetString();
			OrderDescription = source.Element("OrderDescription").GetString();
			OrderId = source.Element("OrderId").GetString();
			OrderSecondId = source.Element("OrderSecondId").GetString();
			// Timestamps must match "yyyy-MM-ddTHH:mm:ss" with an optional zone; other text throws
			// FormatException.
			ScheduledDateTime = source.Element("ScheduledDateTime").GetDateTime();
			ExpirationDateTime = source.Element("ExpirationDateTime").GetDateTime();
		}

		internal override List<object> ToXElementContent()
		{
			return new List<object>()
			{
				XmlUtils.NewElement("OrderNumber", OrderNumber),
				XmlUtils.NewElement("AccessionNumber", AccessionNumber),
				XmlUtils.NewElement("MailboxCode", MailboxCode),
				XmlUtils.NewElement("OrderStore", OrderStore),
				XmlUtils.NewElement("VisitNumber", VisitNumber),
				XmlUtils.NewElement("OrderDescription", OrderDescription),
				XmlUtils.NewElement("OrderId", OrderId),
				XmlUtils.NewElement("OrderSecondId", OrderSecondId),
				XmlUtils.NewElement("ScheduledDateTime", ScheduledDateTime),
				XmlUtils.NewElement("ExpirationDateTime", ExpirationDateTime),
			};
		}

		internal static OrderInformation FromXmlElement(XElement element)
		{
			if (element == null)
				return null;

			return new OrderInformation(element);
		}

		#endregion
	}
}
