/*
 * Provides a static log that writes each message, with a timestamp, to log.txt in isolated storage
 * and keeps the latest 100 lines in a ring buffer for spew. The file is opened on the first
 * message with FileMode.Create, so earlier contents are replaced, and it is flushed after every
 * line. All state is guarded by one lock object.
 */
using System;
using System.Timers;
using System.IO;
using System.IO.IsolatedStorage;
using System.Collections;


namespace norvaria {
    class Logger {

        private static int kMaxMessages = 100;
        /// <summary>
        /// The next slot to write, which is also the oldest entry once the buffer has wrapped.
        /// </summary>
        private static int sNextPos = 0;
            
        private static String[] sMessages = 
            new String[Logger.kMaxMessages];

        private static TextWriter  sWriter = null;

        private static String sLock = "";

        /// <summary>
        /// Maps each message text to the time it was last written.
        /// </summary>
        private static Hashtable sJudiciousTable = new Hashtable();

        public static void logJudiciously(String inString) {
            logJudiciously(inString, 60);
        }
        /// <summary>
        /// Drops repeats of the same text within inSecs. With 60, a message logged at 10:00:00 is
        /// dropped at 10:00:30 and written again at 10:01:01.
        /// </summary>
        public static void logJudiciously(String inString, int inSecs) {
                        lock (sLock) {
                if (sJudiciousTable.ContainsKey(inString))
                {
                    //check for time.

                    DateTime lastLog = (DateTime)sJudiciousTable[inString];
                    if (lastLog.AddSeconds(inSecs) > DateTime.Now)
                        return;                    
                }

                //otherwise, we just log it
                sJudiciousTable[inString] = DateTime.Now;
                log(inString);
            }
        }

        public static void log(String inString) {

            lock (sLock) {

                // The check is case-sensitive, and a match replaces the whole message.
                if (inString.IndexOf("password") != -1) {
                    inString = "[log message possibly containing a password]";
                }


                DateTime now = DateTime.Now;

                String myLine = now.ToShortDateString() + " "
                  +now.ToLongTimeString() + "\t" + inString;

                if (sWriter == null) 
                {
                    IsolatedStorageFile isoFile 
                        = IsolatedStorageFile.GetUserStoreForDomain();
                    IsolatedStorageFileStream isoStream 
                        = new IsolatedStorageFileStream("log.txt", 
                              FileMode.Create, // overwrite
                              isoFile);
                    sWriter = new StreamWriter(isoStream);
                }


                sWriter.WriteLine(myLine);
                sWriter.Flush();

                sMessages[sNextPos] = myLine;
                // After slot 99 it wraps to 0, overwriting the oldest line.
                sNextPos = (sNextPos + 1) % Logger.kMaxMessages;
            }

        }

        public static String[] getAllMessages() {
            String[] ret;
            lock (sLock) {
                // Returns the live array in slot order, not oldest first, and later logging
                // changes it.
                ret = sMessages;
            }
            
            return ret;            
        }

        /// <summary>
        /// Rebuilds oldest-first order by reading from sNextPos to the end and then from 0 up to
        /// sNextPos. Empty slots, present before the first wrap, are skipped.
        /// </summary>
        public static String spew() {
            String outString = "";

            lock (sLock) {
                for (int i = sNextPos; i < Logger.kMaxMessages; i++)
                {
                    if (sMessages[i] != null)
                    {
                        outString += sMessages[i];
                        outString += "\r\n";
                    }
                }
                for (int i = 0; i < sNextPos; i++)
                {
                    if (sMessages[i] != null)
                    {
                        outString += sMessages[i];
                        outString += "\r\n";
                    }
                }
            }
                        
            return outString;
        }

    }
}
