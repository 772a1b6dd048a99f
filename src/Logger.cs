/*
 * Writes timestamped lines to a file that stays open for the object's lifetime.
 */
using System.IO;
using System;

public class Logger {
    private FileStream stream;
    private StreamWriter writer;
	private int maxFileSize = 2097152; // 2 MB
	
    public Logger(string filePath) {
		
		// An existing file under 2 MB is appended to; a larger one is truncated and started over.
		FileMode mode = File.Exists(filePath)
						&& new FileInfo(filePath).Length < maxFileSize
						? FileMode.Append : FileMode.Create;

        stream = new FileStream(filePath, mode, FileAccess.Write, FileShare.ReadWrite);
        writer = new StreamWriter(stream);
        // Flushes after every line so each entry reaches the file at once.
        writer.AutoFlush = true;
    }

    public void WriteLine(string line) {
        writer.WriteLine(DateTime.Now + ": " + line);
    }
}
