// Stand-in for the Spine runtime: its internal members (bone fields, timeline frames) are open to
// the game's scripts, as they are when the runtime is compiled with them, and to the tests.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Assembly-CSharp")]
[assembly: InternalsVisibleTo("Tests")]
