//Tramo de una fila o columna del terreno con un mismo color: 'w' si se puede atravesar, si no su TerrainColor.
//Los ángulos son los de la superficie de arriba y de abajo del terreno al que pertenece el tramo.
public class TerrainBit{
	public int origin;
	public int end;
	public char color;
	public int angleTop;
	public int angleBottom;
}
