/*
 * Holds one row of map data parsed from a split CSV line, with each field read from the column
 * fixed by CSVColumns.
 */
using UnityEngine;

public class MapInfo
{
    private enum CSVColumns
    {
        MapType                 = 0,
        LocalisedTitle          = 1,
        Dependancy              = 2,
        PercentageComplete      = 3,
    }

    public MapType mapType;
    public string localisedTitle;
    public MapType dependancy;
    public float percentageComplete;
    
    /// <summary>
    /// Needs at least four columns. The map type and its dependency are parsed as MapType, and the
    /// completion percentage as a float.
    /// </summary>
    public MapInfo( string[] _csvData )
    {
        string str  = _csvData[ ( int ) CSVColumns.MapType ];
        mapType     = UnityUtil.ParseEnum< MapType >( str );
        
        str         = _csvData[ ( int ) CSVColumns.LocalisedTitle ];
        localisedTitle = str;
        
        str         = _csvData[ ( int ) CSVColumns.Dependancy ];
        dependancy  = UnityUtil.ParseEnum< MapType >( str );
        
        str                 = _csvData[ ( int ) CSVColumns.PercentageComplete ];
        percentageComplete  = UnityUtil.ParseFloat( str );
    }
}
