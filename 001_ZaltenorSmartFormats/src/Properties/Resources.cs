namespace Zaltenor.SmartFormats.Properties
{
    /// <summary>
    /// The library's resources. COPYPROTECTOR_PASSWD is generated at build time (see the project file).
    /// </summary>
    internal static partial class Resources
    {
        /// <summary>
        /// Alias to extension table read by ExtAlias.GetExt. The lookup ignores case, so the
        /// ImageFormat names (Png, Jpeg, ...) find their rows too.
        /// </summary>
        internal static string ExtAlias
        {
            get
            {
                return
@"<ExtAlias>
  <EAPairs><alias>png</alias><ext>png</ext></EAPairs>
  <EAPairs><alias>jpeg</alias><ext>jpg</ext></EAPairs>
  <EAPairs><alias>jpe</alias><ext>jpg</ext></EAPairs>
  <EAPairs><alias>jpg</alias><ext>jpg</ext></EAPairs>
  <EAPairs><alias>bmp</alias><ext>bmp</ext></EAPairs>
  <EAPairs><alias>gif</alias><ext>gif</ext></EAPairs>
  <EAPairs><alias>tiff</alias><ext>tif</ext></EAPairs>
  <EAPairs><alias>tif</alias><ext>tif</ext></EAPairs>
  <EAPairs><alias>icon</alias><ext>ico</ext></EAPairs>
  <EAPairs><alias>emf</alias><ext>emf</ext></EAPairs>
  <EAPairs><alias>wmf</alias><ext>wmf</ext></EAPairs>
  <EAPairs><alias>htm</alias><ext>html</ext></EAPairs>
  <EAPairs><alias>mhtml</alias><ext>mht</ext></EAPairs>
  <EAPairs><alias>text</alias><ext>txt</ext></EAPairs>
</ExtAlias>";
            }
        }
    }
}
