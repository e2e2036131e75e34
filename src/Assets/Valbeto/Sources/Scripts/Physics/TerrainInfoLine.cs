//Una fila o columna del terreno, guardada como tramos seguidos de un mismo color.
public class TerrainInfoLine{
	public TerrainBit[] l;
}
