// Namespaces of the game's own that some files import but from which nothing is used: they only
// have to exist for the using directives to compile.

namespace Extensions
{
}

namespace DataStructs
{
}

namespace Constants
{
}

namespace StaticData.Lang
{
}

namespace gamer
{
}

namespace DigitsNamespace
{
}
