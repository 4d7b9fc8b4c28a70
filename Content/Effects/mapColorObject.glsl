// mapColorObject: a location, spawn or relay shape in objectColor (premultiplied for AlphaBlend), shaded by facing the viewer.
@technique Basic
@vertex
uniform vec4 world[4];
uniform vec4 view[4];
uniform vec4 projection[4];
attribute vec4 position;
attribute vec4 normal;
varying vec3 vNormal;
void main()
{
    vNormal = (vec4(normal.xyz, 0.0) * xnaMatrix(world) * xnaMatrix(view)).xyz;
    gl_Position = fixup(position * xnaMatrix(world) * xnaMatrix(view) * xnaMatrix(projection));
}
@pixel
uniform vec4 objectColor;
varying vec3 vNormal;
void main()
{
    gl_FragColor = vec4(objectColor.rgb * objectColor.a * (0.5 + 0.5 * abs(normalize(vNormal).z)), objectColor.a);
}
