/*
 * Two enumerations: one numbers the banks, with MT_940 at 9000 and an unknown bank at 9999; the
 * other says which fields are quoted.
 */
using Ionic.Zlib;

namespace Galnevex.Library
{
	public enum BankStatementsBanks
	{
        BANK_BZWBK = 1,

        BANK_MILLENNIUM = 2,

        BANK_PKOBP = 3,

        CREDIT_AGRICOLE = 4,
		
		MBANK = 5,
		
		DEUTSCHE_BANK = 6,
        
        MT_940 = 9000,
        
        BANK_UNKNOWN = 9999
	}
	
	public enum BankStatementsSeparators
	{
		QUOTED_NONE = 0,

		QUOTED_ONLY_CURRENCIES = 1,

		QUOTED_ALL = 2
	}
}
