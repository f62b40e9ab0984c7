namespace RalleTo.Controllers;

public partial class CoreController : IAppController
{
}
