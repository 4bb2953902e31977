/*
 * Holds the data for one news item. Id parses the string _id as an integer on each read and throws
 * if _id is not numeric.
 */
using UnityEngine;
using System;

public class NewsEntry {
    public string _id;
    public string title = string.Empty;
    public string description = string.Empty;
    public string timestamp = string.Empty;
    public string align = string.Empty;
    public int fontSize;

    public NewsEntry() { }
    
    public int Id {
        get { return Int32.Parse(_id); }
    }
}
