// Stand-in for the Mesh Baker asset (DigitalOpus.MB.Core.ShaderTextureProperty): only named as a parameter type
// by the TextureBlender interface in the game's copy of MB2_Core.cs.
namespace DigitalOpus.MB.Core
{
    public class ShaderTextureProperty
    {
    }
}
