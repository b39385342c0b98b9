/*
 * Lists the application variants; InterfaceKsiegowy is an alias that shares Ksiega's value of
 * zero.
 */
using Galnevex;
using Galnevex.Library;

namespace TalroVia.Ksiega
  {
  public enum Aplikacja
	  {
	  Ksiega,
	  Ryczalt,
	  MalaKsiegowosc,
	  PelnaRachunkowosc,
	  InterfaceKsiegowy = Ksiega
	  }
  }
