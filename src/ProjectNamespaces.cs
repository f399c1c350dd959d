// Namespaces of the project's own libraries that files import but take no type from.
namespace PicnicCommonUI
{
}

namespace PicnicRestClient
{
}

namespace LDResources.Save
{
}

namespace ZalviZo.Analytics
{
}
