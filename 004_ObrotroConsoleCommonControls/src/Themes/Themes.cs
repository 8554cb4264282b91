// The chrome classes take their look from the theme keyed to each type and import this namespace;
// no type of the theme is written in code, so the namespace is declared empty.
namespace Obrotro.Console.CommonControls.Themes
{
}
