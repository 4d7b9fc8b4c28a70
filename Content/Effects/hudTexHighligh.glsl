// hudTexHighligh: a palette behind SpriteBatch; Basic shows it with the tile texStart..texStart+texDimension highlighted, Single shows that tile alone.
@technique Basic
@pixel
uniform sampler2D Texture;
uniform vec4 texStart;
uniform vec4 texDimension;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;
void main()
{
    vec2 inTile = step(texStart.xy, vTexCoord0.xy) * step(vTexCoord0.xy, texStart.xy + texDimension.xy);
    gl_FragColor = texture2D(Texture, vTexCoord0.xy) * vFrontColor * vec4(vec3(0.55 + 0.45 * inTile.x * inTile.y), 1.0);
}
@technique Single
@pixel
uniform sampler2D Texture;
uniform vec4 texStart;
uniform vec4 texDimension;
varying vec4 vFrontColor;
varying vec4 vTexCoord0;
void main()
{
    gl_FragColor = texture2D(Texture, texStart.xy + vTexCoord0.xy * texDimension.xy) * vFrontColor;
}
