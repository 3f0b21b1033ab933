/*
 * Deletes aged files from directories, either on a recurring background timer or by a direct call.
 * InitBackgroundCleanup keeps one JanitorJob per directory and search pattern in a shared,
 * lock-guarded list and starts its timer. Each tick calls CleanUpFiles, which walks subdirectories
 * first when recursive and then calls CleanDirectory. CleanDirectory removes entries older than
 * daysToKeep and, when maxFilesAllowed is positive, trims the survivors to that count. Failures
 * are logged rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace Utility.Logging
{
     public sealed class FileJanitor
     {
          /// <summary>
          /// Makes the lazy creation of jobs and the find-or-add step in InitBackgroundCleanup
          /// atomic.
          /// </summary>
          private static readonly object lockObject = new object();
          /// <summary>
          /// Null until the first InitBackgroundCleanup call; FindJanitorJob treats null as meaning
          /// there are no jobs.
          /// </summary>
          private static List< JanitorJob > jobs = null;

          private FileJanitor() { }

          /// <summary>
          /// Timer job carrying the cleanup settings read on each tick; a maxFilesAllowed of 0
          /// means there is no count limit.
          /// </summary>
          class JanitorJob : JobTimer
          {
               internal string directory;
               internal string searchPattern;
               internal int    daysToKeep;
               internal bool   recursive;
               internal int    maxFilesAllowed;

               internal JanitorJob()
               {
                    // CleanUpFiles, the OnInterval handler, casts its argument back to JanitorJob
                    // to read these settings.
                    this.EventObject = this;
               }
          }

          /// <summary>
          /// Matches on both directory and pattern via StringHelper.IsSame, and returns null when
          /// nothing matches.
          /// </summary>
          static JanitorJob FindJanitorJob(string directoryName, string searchPattern)
          {
               if (jobs == null) return null;

               foreach(JanitorJob job in jobs)
               {
                    if (Helpers.StringHelper.IsSame(job.directory, directoryName) &&
                         Helpers.StringHelper.IsSame(job.searchPattern, searchPattern) )
                    {
                         return job;
                    }
               }
               return null;
          }

          public static JobTimer InitBackgroundCleanup(string directoryName, string searchPattern , int daysToKeep , bool recursive )
          {
               return InitBackgroundCleanup(directoryName, searchPattern , daysToKeep, recursive, 0);
          }

          /// <summary>
          /// Creates and starts a job, or updates the settings of an existing one and returns null,
          /// so the job is returned only after a fresh start.
          /// </summary>
          public static JobTimer InitBackgroundCleanup(string directoryName, string searchPattern , int daysToKeep , bool recursive , int maxFilesAllowed )
          {
               lock(lockObject)
               {
                    if (jobs == null)
                    {
                         jobs = new List< JanitorJob >();
                    }

                    JanitorJob job = FindJanitorJob(directoryName, searchPattern );
                    if (job != null)
                    {
                         Log.Trace("FileJanitor for " + directoryName + " is already initialized");

                         // update the job
                         job.daysToKeep = daysToKeep;
                         job.recursive = recursive;
                         // A negative maxFilesAllowed is not clamped here, but CleanDirectory
                         // enforces only limits above zero, so it acts like 0.
                         job.maxFilesAllowed = maxFilesAllowed;
                         job = null;
                    }
                    else
                    {
                         job = new JanitorJob
                              {
                                   daysToKeep = daysToKeep,
                                   directory = directoryName,
                                   searchPattern = searchPattern,
                                   recursive = recursive,
                                   maxFilesAllowed = (maxFilesAllowed < 0) ? 0 : maxFilesAllowed
                              };

                         // First run five minutes after start, then every 3 * 60 = 180 minutes.
                         job.InitialDelay = new TimeSpan( 0, 5 , 0 );
                         job.Recurring = true;
                         job.Interval = TimeSpan.FromMinutes( 3 * 60 );
                         job.OnInterval += CleanUpFiles;

                         jobs.Add( job );
                         job.Start();
                    }

                    return job;
               }
          }

          /// <summary>
          /// Does nothing when no job matches the directory and pattern.
          /// </summary>
          public static void FinishBackgroundCleanup( string directoryName , string searchPattern)
          {
               JanitorJob job = FindJanitorJob( directoryName, searchPattern );
               if (job != null)
               {
                    job.Stop();
                    jobs.Remove( job );
               }
          }

          [System.Runtime.CompilerServices.MethodImpl( System.Runtime.CompilerServices.MethodImplOptions.NoInlining )]
          static void CleanUpFiles(object jobObject)
          {
               // Every exception, including one from the cast, is logged here, so a failed run
               // never escapes the timer callback.
               try
               {
                    JanitorJob job = (JanitorJob)jobObject;

                    if (!Directory.Exists(job.directory))
                         return;

                    using (Log.StartTimer("", Log.Level.Trace))
                    {
                         // Priority is lowered for the run; the finally sets it to Normal
                         // afterwards, not to whatever the thread had before.
                         Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;
                         try
                         {
                              Log.Info("Cleaning up files in " + job.directory + "...");

                              CleanUpFiles(job.directory, job.searchPattern, job.daysToKeep, job.recursive, job.maxFilesAllowed); //Delete the Files from the Sepcified Directory
                         }
                         finally
                         {
                              Thread.CurrentThread.Priority = ThreadPriority.Normal;
                         }
                    }

              }
               catch (System.Runtime.CompilerServices.RuntimeWrappedException rwEx)
               {
                    Log.Info(rwEx, "Runtime error cleaning up files");
              }
               catch (Exception ex)
               {
                    Log.Info(ex, "Error cleaning up files");
               }
               catch
               {
                    Log.Info("Error cleaning up files");
               }
          }

          /// <summary>
          /// Counts files and subdirectories alike, whether or not they match any pattern.
          /// </summary>
          public static bool IsDirectoryEmpty(DirectoryInfo directory)
          {
               var finfos = directory.GetFileSystemInfos();
               return finfos.Length == 0;
          }

          public static void CleanUpFiles(string aDirectoryName, string searchPattern , int daysToKeep, bool recursive)
          {
               CleanUpFiles(aDirectoryName, searchPattern , daysToKeep, recursive, 0);
          }

          /// <summary>
          /// When recursive, works depth-first: each subdirectory is cleaned, then deleted if
          /// nothing at all remains in it. The top directory is never deleted. An error in one
          /// subdirectory is logged and the loop moves on to the next.
          /// </summary>
          public static void CleanUpFiles(string aDirectoryName, string searchPattern, int daysToKeep, bool recursive, int maxFilesAllowed)
          {
               try
               {
                    if (!Directory.Exists(aDirectoryName))
                         return ;

                    if (recursive)
                    {
                         var directoryInfo = new DirectoryInfo(aDirectoryName);
                         var subDirs = directoryInfo.GetDirectories();
                         foreach(var subDir in subDirs)
                         {
                              try
                              {
                                   CleanUpFiles(subDir.FullName, searchPattern, daysToKeep, recursive, maxFilesAllowed);
                                   if (IsDirectoryEmpty(subDir))
                                   {
                                        Log.Info("Deleting directory [{0}]!" , subDir.FullName);
                                        subDir.Delete();
                                   }
                              }
                              catch( Exception ex)
                              {
                                   Log.Info(ex);
                              }
                         }

                    }
                    // CleanDirectory throws if the directory vanished after the Exists check; the
                    // catch below logs it.
                    CleanDirectory(aDirectoryName, searchPattern, daysToKeep, maxFilesAllowed);
               }
               catch (Exception e)
               {
                    Log.Info(e);
               }

          }

          /// <summary>
          /// Entries come from GetFileSystemInfos(searchPattern), so matching subdirectories are
          /// included. An entry's age is taken from the later of its last write time and creation
          /// time.
          /// </summary>
          private static void CleanDirectory(string aDirectoryName, string searchPattern, int daysToKeep, int maxFilesAllowed)
          {
               DirectoryInfo di = new DirectoryInfo(aDirectoryName);
               System.DateTime Today = System.DateTime.Now;
               if (di.Exists)
               {
                    FileSystemInfo[] fileInfoList = di.GetFileSystemInfos(searchPattern);
                    List<FileSystemInfo> keptFiles = new List<FileSystemInfo>();
                    foreach (FileSystemInfo fileInfo in fileInfoList)
                    {
                         DateTime lastWriteDatetime = (fileInfo.LastWriteTime > fileInfo.CreationTime) ? fileInfo.LastWriteTime : fileInfo.CreationTime;
                         // Only dates are compared. With daysToKeep 7, an entry last touched 8
                         // days ago gives yesterday, which is before today, so it is deleted. One
                         // touched 7 days ago gives today and is kept.
                         if (lastWriteDatetime.AddDays(daysToKeep).Date < Today.Date)
                         {
                              Log.Trace("Deleting file " + fileInfo.FullName);
                              SafeFileDelete(fileInfo);
                         }
                         else
                              keptFiles.Add(fileInfo);
                    }

                    // Applies only to the survivors of the age pass. After sorting, positions
                    // maxFilesAllowed onward are deleted, so a limit of 10 with 14 kept entries
                    // removes indices 10 to 13.
                    if (maxFilesAllowed > 0)
                    {
                         keptFiles.Sort(new FileInfoComparer(FileInfoCompareType.LastWriteDateTime, false));

                         if (keptFiles.Count > maxFilesAllowed)
                              Log.Info("Will keep only the newest {0} files!", maxFilesAllowed);

                         for (int i = maxFilesAllowed; i < keptFiles.Count; i++)
                         {
                              Log.Trace("Deleting file [{0}]{1}", i, keptFiles[i].FullName);
                              SafeFileDelete(keptFiles[i]);
                         }
                    }
               }
               else//if the directory is not found then throw an exception
               {
                    throw new Exception("The Specified Directory:  " + aDirectoryName + ", Does Not Exist!");
               }
          }

          /// <summary>
          /// Logs a failed delete instead of throwing, so the pass continues.
          /// </summary>
          [System.Diagnostics.DebuggerStepThrough]
          static void SafeFileDelete(FileSystemInfo fileInfo)
          {
               try
               {
                    fileInfo.Delete();
               }
               catch( Exception ex)
               {
                    Log.Info("Could not remove the file {0}. {1}", fileInfo.FullName, ex.Message);
               }
          }
     }
}
