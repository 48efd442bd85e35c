// MelriLor.Core declares its own Application (the framework's view of the app). Files that import both
// MelriLor.Core and UnityEngine and write "Application.xxx" mean the engine's, so the plain name points there.
global using Application = UnityEngine.Application;
