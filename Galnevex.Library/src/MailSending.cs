/*
 * Lists the mail sending methods with their stored codes. Configuration enables the server, port,
 * user, password and SSL fields only when SMTP (2) is chosen.
 */
using System.Collections.ObjectModel;

namespace Galnevex.Library
{
  public class MailSending : Collection<DataFieldListItem>
  {
    public const int Directly = 0;
    public const int MAPI = 1;
    public const int SMTP = 2;


    public MailSending()
    {
      Add(new DataFieldListItem(Directly, "Bezpośrednio z programu"));
      Add(new DataFieldListItem(MAPI, "Przez zainstalowany program pocztowy"));
      Add(new DataFieldListItem(SMTP, "Przez swoją skrzynkę (SMTP)"));
    }

  }
}
