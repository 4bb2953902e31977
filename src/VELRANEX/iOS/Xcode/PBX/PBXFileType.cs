/*
 * Enumerates how a file is treated in an Xcode project build.
 */
using UnityEngine;

namespace VELRANEX.iOS.Xcode.PBX
{
    enum PBXFileType
    {
        NotBuildable,
        Framework,
        Source,
        Resource,
        CopyFile
    };
}
