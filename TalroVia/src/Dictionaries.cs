/*
 * Fixed choice lists for editor fields, each a collection of DataFieldListItem pairs of a numeric
 * code and its Polish label. Each list is filled in its constructor, so a new instance is ready to
 * bind.
 */
using System.Collections.ObjectModel;
using Galnevex.Library;

namespace TalroVia
{
  public class RodzajNrId : Collection<DataFieldListItem>
  {
    public RodzajNrId() : base()
    {
      // The null-keyed entry with empty text comes first, so the field can hold no code at all;
      // RodzajKorekty has no such entry.
      base.Add(new DataFieldListItem(null, ""));
      base.Add(new DataFieldListItem(1, "Numer identyfikacyjny TIN"));
      base.Add(new DataFieldListItem(2, "Numer ubezpieczeniowy"));
      base.Add(new DataFieldListItem(3, "Paszport"));
      base.Add(new DataFieldListItem(4, "Urzędowy dokument stwierdzający tożsamość"));
      base.Add(new DataFieldListItem(5, "Inny rodzaj identyfikacji podatkowej"));
      base.Add(new DataFieldListItem(6, "Inny dokument potwierdzający tożsamość"));
    }
  }

  public class RodzajKorekty : Collection<DataFieldListItem>
  {
    public RodzajKorekty() : base()
    {
      base.Add(new DataFieldListItem(1, "Korekta o której mowa w art. 81 Ordynacji podatkowej"));
      base.Add(new DataFieldListItem(2, "Korekta o której mowa w art. 81b § 1a Ordynacji podatkowej"));
    }
  }
}
