// SectorBasic: a sector's structures (CustomVD vertices), textured, times the vertex light colour, shaded by facing the camera.
@technique Basic
@vertex
uniform vec4 world[4];
uniform vec4 view[4];
uniform vec4 projection[4];
attribute vec4 position;
attribute vec4 normal;
attribute vec4 texCoord;
attribute vec4 color;
varying vec4 vColor;
varying vec2 vTexCoord;
varying vec3 vNormal;
void main()
{
    vColor = color;
    vTexCoord = texCoord.xy;
    vNormal = (vec4(normal.xyz, 0.0) * xnaMatrix(world)).xyz;
    gl_Position = fixup(position * xnaMatrix(world) * xnaMatrix(view) * xnaMatrix(projection));
}
@pixel
uniform sampler2D baseTexture;
uniform vec4 cameraDirection;
varying vec4 vColor;
varying vec2 vTexCoord;
varying vec3 vNormal;
void main()
{
    float facing = 0.6 + 0.4 * abs(dot(normalize(vNormal), cameraDirection.xyz));
    gl_FragColor = texture2D(baseTexture, vTexCoord) * vec4(vColor.rgb * facing, vColor.a);
}
