/*
 * Property-only classes for three exchange-rate tables. Each table class holds its table letter,
 * number, effective date and a list of rates. RateA and RateB have the same shape, with one mid
 * value per currency, while RateC holds a bid and an ask, and its table also adds a trading date.
 * Nothing here computes or checks values.
 */
using System.Runtime.Serialization.Json;
using System.Collections.Generic;

namespace Galnevex.Library
{
	public class RateA
	{
		public string Currency { get; set; }

		public string Code { get; set; }

		public decimal Mid { get; set; }
	}
	
	public class RateB
	{
		public string Currency { get; set; }

		public string Code { get; set; }

		public decimal Mid { get; set; }			
	}

	public class RateC
	{
		public string Currency { get; set; }

		public string Code { get; set; }

		public decimal Bid { get; set; }
		
		public decimal Ask { get; set; }			
	}

	public class ExchangeRatesTableA
	{
		public string table { get; set; }

		public string no { get; set; }

		public string effectiveDate { get; set; }
		
		public List<RateA> rates { get; set; }
	}

	public class ExchangeRatesTableB
	{
		public string table { get; set; }

		public string no { get; set; }

		public string effectiveDate { get; set; }
		
		public List<RateB> rates { get; set; }
	}

	public class ExchangeRatesTableC
	{
		public string table { get; set; }

		public string no { get; set; }

		public string tradingDate { get; set; }

		public string effectiveDate { get; set; }
		
		public List<RateC> rates { get; set; }
	}
}
