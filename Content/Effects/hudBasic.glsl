// hudBasic: the HUD's SpriteBatch effect, texture times vertex colour (a pixel shader behind SpriteBatch's own vertex shader).
@technique Basic
@pixel
uniform sampler2D Texture;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;
void main()
{
    gl_FragColor = texture2D(Texture, vTexCoord0.xy) * vFrontColor;
}
