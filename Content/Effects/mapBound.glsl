// mapBound: a bound's shape in the flat objectColor (the map draws it as wireframe), premultiplied for AlphaBlend.
@technique Basic
@vertex
uniform vec4 world[4];
uniform vec4 view[4];
uniform vec4 projection[4];
attribute vec4 position;
void main()
{
    gl_Position = fixup(position * xnaMatrix(world) * xnaMatrix(view) * xnaMatrix(projection));
}
@pixel
uniform vec4 objectColor;
void main()
{
    gl_FragColor = vec4(objectColor.rgb * objectColor.a, objectColor.a);
}
