// Stand-in for Aspose.Email namespaces the program imports but takes nothing from.
namespace Aspose.Email.Clients.Exchange.WebService.Meeting
{
    public static class Invitation
    {
    }
}

namespace Aspose.Email.Mail
{
    internal static class Namespace
    {
    }
}

namespace Aspose.Email.Outlook
{
    internal static class Namespace
    {
    }
}

namespace Aspose.Email.MessageConverters
{
    internal static class Namespace
    {
    }
}
