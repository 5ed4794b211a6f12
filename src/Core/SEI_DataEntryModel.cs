using System;
using System.Collections.Generic;

namespace SeiMobile.Core
{
	/// <summary>The cover page of the filer's document, as the server answers it.</summary>
	public class SEI_DataEntryModel
	{
		public bool IsValid { get; set; }
		public string Message { get; set; }

		public string FirstName { get; set; }
		public string MiddleName { get; set; }
		public string LastName { get; set; }
		public string DayPhone { get; set; }
		public string EMail { get; set; }

		public string AddressLine1 { get; set; }
		public string AddressLine2 { get; set; }
		public string City { get; set; }
		public string State { get; set; }
		public string ZipCode { get; set; }

		public bool IsState { get; set; }
		public bool IsJudgeOrCourt { get; set; }
		public bool IsMultiCounty { get; set; }
		public bool IsCounty { get; set; }
		public bool IsCity { get; set; }
		public bool IsOther { get; set; }
		public string Description_MultiCounty { get; set; }
		public string Description_County { get; set; }
		public string Description_City { get; set; }
		public string Description_Other { get; set; }

		public bool IsAnnual { get; set; }
		/// <summary>Empty when the period starts on 1/1 of last year.</summary>
		public string Annual_StartDate { get; set; }

		public string AgencyName { get; set; }
		public string AgencyDivision { get; set; }
		public string AgencyPosition { get; set; }

		/// <summary>The checked jurisdictions, each with its description, as the cover page words them.</summary>
		public string GetJurisdictionString()
		{
			var parts = new List<string>();
			if (IsState)
				parts.Add("State");
			if (IsJudgeOrCourt)
				parts.Add("Judge or Court Commissioner (Statewide Jurisdiction)");
			if (IsMultiCounty)
				parts.Add("Multi-County: " + Description_MultiCounty);
			if (IsCounty)
				parts.Add("County of " + Description_County);
			if (IsCity)
				parts.Add("City of " + Description_City);
			if (IsOther)
				parts.Add("Other: " + Description_Other);
			return string.Join(", ", parts);
		}

		/// <summary>The annual statement's period, which ends on 12/31 of last year.</summary>
		public string GetStatementTypeString()
		{
			if (!IsAnnual)
				return string.Empty;
			var year = DateTime.Now.Year - 1;
			var start = string.IsNullOrEmpty(Annual_StartDate) ? "1/1/" + year : Annual_StartDate;
			return string.Format("Annual: {0} to 12/31/{1}", start, year);
		}
	}
}
