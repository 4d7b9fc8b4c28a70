// mapLight: a light's sphere in its colour (premultiplied for AlphaBlend), bright where it faces within lightRange (a cosine) of lightDirection.
@technique Basic
@vertex
uniform vec4 lightWorld[4];
uniform vec4 view[4];
uniform vec4 projection[4];
attribute vec4 position;
attribute vec4 normal;
varying vec3 vNormal;
void main()
{
    vNormal = (vec4(normal.xyz, 0.0) * xnaMatrix(lightWorld)).xyz;
    gl_Position = fixup(position * xnaMatrix(lightWorld) * xnaMatrix(view) * xnaMatrix(projection));
}
@pixel
uniform vec4 lightColor;
uniform vec4 lightDirection;
uniform vec4 lightRange;
varying vec3 vNormal;
void main()
{
    float lit = dot(normalize(vNormal), lightDirection.xyz) >= lightRange.x ? 1.0 : 0.35;
    gl_FragColor = vec4(lightColor.rgb * lightColor.a * lit, lightColor.a);
}
