/*
 * Turns a birth date and a reference time into an age with a unit, and reads or writes that age as
 * element text plus a Units attribute. FromDateOfBirth picks days, weeks, months or years so that
 * small ages keep their precision. FromXmlElement maps an absent element to null.
 */
using Cyrinor.ECGXmlLibrary.Utils;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace Cyrinor.ECGXmlLibrary
{
	using System.ComponentModel.DataAnnotations;

	public class Age : Model
	{
		[Required]
		public int? Value { get; set; }

		[Required]
		public AgeUnits? Units { get; set; }

		public Age() { }

		/// <summary>
		/// Days and weeks are tried only when the two calendar years differ by at most one. Equal
		/// times give 1 day, not 0.
		/// </summary>
		public static Age FromDateOfBirth(DateTime dateOfBirth, DateTime referenceTime)
		{
			if (referenceTime < dateOfBirth)
			{
				throw new InvalidOperationException("Reference time must be greater or equal to date of birth");
			}

			var ageTimespan = referenceTime - dateOfBirth;

			int months;

			var difYears = (1 + referenceTime.Year - dateOfBirth.Year);

			if ((12 * difYears) <= 24)
			{
				var difDays = (int)Math.Floor(ageTimespan.TotalDays);

				if (difDays == 0)
				{
					return new Age { Units = AgeUnits.Days, Value = 1 };
				}
				else if (difDays <= 34)
				{
					return new Age { Units = AgeUnits.Days, Value = difDays };
				}
				else
				{
					// 35 to 90 days give 5 to 12 weeks. From 91 days the week count exceeds 12,
					// and control falls through to the month count.
					var difWeeks = difDays / 7;

					if (difWeeks <= 12)
					{
						return new Age { Units = AgeUnits.Weeks, Value = difWeeks };
					}
				}
			}

			// Both branches below equal 12 times the year difference plus the month difference.
			// For a birth in month 8 on day 15, and a reference three years later in month 3 on
			// day 10, that is 36 - 5 = 31. The day is not reached yet, so it becomes 30, which is
			// above 24 and gives 2 years.
			var difFullYears = referenceTime.Year - dateOfBirth.Year;

			if (referenceTime.Month < dateOfBirth.Month)
			{
				months = 12 * (difFullYears - 1) + (12 + referenceTime.Month - dateOfBirth.Month);
			}
			else
			{
				months = 12 * difFullYears + (referenceTime.Month - dateOfBirth.Month);
			}

			if (referenceTime.Day < dateOfBirth.Day)
			{
				months--;
			}

			if (months <= 24)
			{
				return new Age { Units = AgeUnits.Months, Value = months };
			}
			else
			{
				return new Age { Units = AgeUnits.Years, Value = (months / 12) };
			}
		}

		#region XElement
		internal Age(XElement source)
		{
			Value = source.Value.GetInt();
			Units = source.Attribute("Units").GetEnum<AgeUnits>();
		}

		internal static Age FromXmlElement(XElement element)
		{
			if (element == null)
				return null;

			return new Age(element);
		}

		internal override List<object> ToXElementContent()
		{
			return new List<object>()
			{
				XmlUtils.NewText(Value),
				XmlUtils.NewAttribute("Units", Units),
			};
		}

		#endregion
	}
}
