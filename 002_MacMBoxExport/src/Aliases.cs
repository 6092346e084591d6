// The two parts name the same classes differently: Class1 is the engine, MboxExporter, and
// LogDll is the log writer, Log.
global using Class1 = MacMBoxExport.MboxExporter;
global using LogDll = MacMBoxExport.Log;
