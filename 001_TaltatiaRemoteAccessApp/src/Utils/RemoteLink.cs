/*
 * Passes a URL_PATH request from a second process to a running listener through a named 64 KB
 * memory-mapped block. The block is guarded by a named mutex and paired with two named
 * manual-reset events. The sender (TryProcess) writes the request with status Request, sets the
 * listener's wake-up event, waits briefly on the callback event, and then reads the status byte
 * back. The listener (WaitForSignals) blocks in waitForSignal and reads the request. It then
 * either marks the request Wait or claims it as Processed, sets the callback event, and hands the
 * path to its action. The prepare methods lazily fill shared fields that every other method
 * reuses, and Dispose stops the listener loop.
 */
using ISTaltatia.Loader.CommunicationCore;
using ISTaltatia.Loader.CommunicationCore.Tcp.Shared;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Text;
using System.Threading;

namespace Taltatia.RemoteAccess.App.Utils
{
    /// <summary>
    /// State MemoryMappedFile
    /// </summary>
    public sealed class RemoteLink : IDisposable
    {
        /// Format Version
        private const int memoryMappedFileVersion = 1;

        /// MemoryMappedFile name
        private const string memoryMappedFileName = @"Local\RemoteLinkMemoryFile";

        /// MemoryMappedFile buffer size
        private const int memoryMappedFileSize = 64 * 1024;

        /// <summary>
        /// Every read and write of the shared block takes this mutex first. prepareReadMMF(true)
        /// also treats the mutex's prior existence as the sign that a listener is running.
        /// </summary>
        private const string memoryMappedFileMutexName = @"Local\RemoteLinkMemoryFileMutex";

        /// Wake up event name (+suffix kra)
        private const string memoryWakeUpHandleName = @"Local\RemoteLinkWakeUpHandle";

        /// <summary>
        /// The listener sets this event after claiming a request, so the sender can stop waiting
        /// early.
        /// </summary>
        private const string memoryWakeUpCallbackName = @"Local\RemoteLinkWakeUpCallack";

        /// <summary>
        /// Both sides extract this directive with ClientHelper.GetDirective; input without it is
        /// neither sent nor acted on.
        /// </summary>
        private const string urlPathDirective = "URL_PATH";

        /// <summary>
        /// These are the values stored in byte 1 of the shared block.
        /// </summary>
        private enum memoryMappedFileStatus : byte
        {
            /// <summary>
            /// Written by the sender together with new data; readData accepts blocks with this
            /// status.
            /// </summary>
            Request = 1,
            /// <summary>
            /// Set when the listener claims a request or the sender withdraws one; readData then
            /// ignores the block.
            /// </summary>
            Processed = 2,
            /// <summary>
            /// Set by a listener whose ready callback returned false; the sender reports this to
            /// the user and may resend.
            /// </summary>
            Wait = 3
        }

        /// Maximal miliseconds for buffer write data
        /// WAIT cursor during this time
        private const int maxWriteDataTimeMS = 2000;

        /// Maximal miliseconds for buffer write status
        /// IO error after this time
        private const int maxWriteProcessedTimeMS = 200;

        /// Maximal miliseconds for buffer read data
        /// WAIT cursor during this time
        private const int maxReadDataTimeMS = 250;

        /// Wait time for shutdown check
        private const int waitSignalIntervalMs = 1000;

        /// Wait miliseconds before new wake up
        private const int wakeUpDelayMS = 20;

        /// Maximal miliseconds for wake up event buffer status
        /// IO error after this time
        private const int maxWakeUpTimeMS = 300;

        /// Wait miliseconds after wake event
        private const int waitAfterSignalWait = 400;

        /// <summary>
        /// The listener pauses this long after handling a request before it waits for the next one.
        /// </summary>
        private const int waitAfterSignal = 1000;

        /// Disposed flag for dispose signal
        private bool disposed;

        /// Memory mapped file
        private MemoryMappedFile? memoryMappedFile;

        /// Read memory mapped file
        private MemoryMappedViewAccessor? memoryMappedFileReader;

        /// Write memory mapped file
        private MemoryMappedViewAccessor? memoryMappedFileWriter;

        /// Memory mapped file Mutex
        private Mutex? memoryMappedFileMutex;

        /// <summary>
        /// ctor
        /// </summary>
        public RemoteLink()
        {
            // No handles are opened here; the prepare methods open them on first use.
            TaltatiaTcpShared.Info("RemoteLink: ctor");
        }

        /// <summary>
        /// Prepare MemoryMappedFile for read
        /// </summary>
        private bool prepareReadMMF(bool onlyExisting)
        {
            TaltatiaTcpShared.Info("RemoteLink: prepareReadMMF");
            try
            {
                // The mutex, file and read view are cached in fields and created only while still
                // null, so a later call after a success does no further work.
                if (memoryMappedFileMutex == null)
                {
                    // With onlyExisting, a mutex this call had to create means no other process
                    // held it. No listener is assumed to exist, and the fresh handle is discarded.
                    Mutex m = new Mutex(false, memoryMappedFileMutexName, out var createdNew);
                    if (createdNew && onlyExisting)
                    {
                        m.Dispose();
                        TaltatiaTcpShared.Info("RemoteLink: prepareReadMMF not exists");
                        return false;
                    }
                    memoryMappedFileMutex = m;
                }

                // OpenExisting throws FileNotFoundException, which is an IOException, when no
                // process has created the block; the catch below turns that into false.
                if (memoryMappedFile == null)
                {
                    // Try to open MemoryMappedFile
                    memoryMappedFile = MemoryMappedFile.OpenExisting(memoryMappedFileName);
                }

                if (memoryMappedFileReader == null)
                {
                    memoryMappedFileReader = memoryMappedFile?.CreateViewAccessor(0, memoryMappedFileSize);
                }
                TaltatiaTcpShared.Info("RemoteLink: prepareReadMMF OK");
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                // Failures to open are reported as false rather than thrown; callers treat false
                // as no usable link.
                return false;
            }
            catch (IOException)
            {
                return false;
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Prepare MemoryMappedFile for write
        /// </summary>
        private bool prepareWriteMMF()
        {
            TaltatiaTcpShared.Info("RemoteLink: prepareWriteMMF");
            try
            {
                if (memoryMappedFileMutex == null)
                {
                    // Unlike prepareReadMMF, this creates the mutex and the block when they are
                    // missing, which is how the listener sets them up.
                    memoryMappedFileMutex = new Mutex(false, memoryMappedFileMutexName);
                }

                if (memoryMappedFile == null)
                {
                    // Create or open MemoryMappedFile 
                    memoryMappedFile = MemoryMappedFile.CreateOrOpen(memoryMappedFileName, memoryMappedFileSize);
                }

                if (memoryMappedFileWriter == null)
                {
                    // Map view of memorymappedfile to the memorymapviewaccessor
                    memoryMappedFileWriter = memoryMappedFile.CreateViewAccessor(0, memoryMappedFileSize);
                }
                TaltatiaTcpShared.Info("RemoteLink: prepareWriteMMF OK");
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
            catch (IOException)
            {
                return false;
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Process kra url signal
        /// </summary>
        /// <param name="data">data</param>
        /// <returns>true on sucess</returns>
        public bool TryProcess(string data)
        {
            TaltatiaTcpShared.Info("RemoteLink: TryProcess");

            // Empty input, and input without a URL_PATH directive, are refused before any shared
            // state is touched.
            if (string.IsNullOrEmpty(data))
            {
                return false;
            }

            var dataUrlPath = ClientHelper.GetDirective(data, urlPathDirective, StringComparison.Ordinal);
            if (string.IsNullOrEmpty(dataUrlPath))
            {
                return false;
            }

            // Only the extracted URL_PATH value is passed to ToDirective, so nothing else in data
            // reaches the listener.
            var request = ClientHelper.ToDirective(dataUrlPath, urlPathDirective);
            TaltatiaTcpShared.Info("RemoteLink: TryProcess data {0}", request);

            // Without an existing mutex and block no listener is running, and false is returned.
            if (prepareReadMMF(true))
            {
                // This list is only logged; wakeUp builds its own.
                List<string> suffixes = new() { "kra" };
                TaltatiaTcpShared.Info("RemoteLink: TryProcess suffixes.count {0}", suffixes.Count);

                System.Windows.MessageBoxResult result;
                do
                {
                    // Each pass rewrites the whole request with status Request, because the
                    // previous pass left the block marked Processed.
                    if (!writeData(request))
                    {
                        return false;
                    }

                    var status = wakeUp();
                    TaltatiaTcpShared.Info("RemoteLink: TryProcess status {0}", status);

                    // Processed means the listener took the request. Any status other than
                    // Processed or Wait, such as the Request returned on timeouts and errors,
                    // means nobody answered, so false is returned.
                    if (status == memoryMappedFileStatus.Processed)
                    {
                        return true;
                    }
                    else if (status != memoryMappedFileStatus.Wait)
                    {
                        return false;
                    }

                    // Yes loops and resends the request. No leaves the loop and returns false.
                    // Cancel returns true even though the request was not taken.
                    result = System.Windows.MessageBox.Show("Aplikace je nyní zaneprázdněna. Zkusit znovu?\r\n(Ne = spustit novou aplikaci)", "TALTATIA", System.Windows.MessageBoxButton.YesNoCancel, System.Windows.MessageBoxImage.Question);
                }
                while (result == System.Windows.MessageBoxResult.Yes);

                if (result == System.Windows.MessageBoxResult.Cancel)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Wake up waiting application listeners
        /// </summary>
        /// <returns>wake up result</returns>
        private memoryMappedFileStatus wakeUp()
        {
            TaltatiaTcpShared.Info("RemoteLink: wakeUp");
            // Both views are needed because the status is read back and the request may be
            // withdrawn. A setup failure reports Request, which TryProcess treats as no answer.
            if (!prepareReadMMF(true) || !prepareWriteMMF())
            {
                return memoryMappedFileStatus.Request;
            }

            EventWaitHandle? waitHandleCallback = null;
            List<EventWaitHandle>? waitHandles = null;
            memoryMappedFileStatus status = memoryMappedFileStatus.Request;

            try
            {
                // prepare callback

                waitHandleCallback = new EventWaitHandle(false, EventResetMode.ManualReset, memoryWakeUpCallbackName);
                // A manual-reset event stays set until it is reset, so this clears any signal left
                // from an earlier exchange.
                waitHandleCallback.Reset();

                List<string> suffixes = new() { "kra" };
                TaltatiaTcpShared.Info("RemoteLink: wakeUp suffixes.Count {0}", suffixes.Count);
                for (int i = 0; i < suffixes.Count; i++)
                {
                    var suffix = suffixes[i];
                    TaltatiaTcpShared.Info("RemoteLink: wakeUp {0}", suffix);
                    // A null handle means no listener holds its wake-up event. Otherwise the
                    // handle stays open until the finally block resets and disposes it.
                    var waitHandle = wakeUp(suffix);

                    if (waitHandle != null)
                    {
                        if (waitHandles == null)
                        {
                            waitHandles = new(suffixes.Count);
                        }

                        waitHandles.Add(waitHandle);
                        // A 20 ms wait lets a quick listener answer before the longer wait below.
                        var waitDone = waitHandleCallback.WaitOne(wakeUpDelayMS);
                        TaltatiaTcpShared.Info("RemoteLink: wakeUp delay waitDone {0}", waitDone);
                        if (waitDone)
                        {
                            // client is waiting
                            // check processed result 
                            var status2 = readProcessed();
                            TaltatiaTcpShared.Info("RemoteLink: wakeUp status2 {0}", status2);
                            if (status2 == memoryMappedFileStatus.Processed)
                            {
                                return memoryMappedFileStatus.Processed;
                            }
                        }
                    }
                }

                // The status is read whether or not this wait succeeds. A listener that marks the
                // request Wait never sets the callback, so in that case the full 300 ms elapses.
                var waitDoneAll = waitHandleCallback.WaitOne(maxWakeUpTimeMS);
                TaltatiaTcpShared.Info("RemoteLink: wakeUp waitDoneAll {0}", waitDoneAll);

                status = readProcessed();
                TaltatiaTcpShared.Info("RemoteLink: wakeUp status {0}", status);

                // client is waiting
                // check processed result
                if (status == memoryMappedFileStatus.Processed)
                {
                    return memoryMappedFileStatus.Processed;
                }

                // mark my request for next client items process
                TaltatiaTcpShared.Info("RemoteLink: wakeUp my");
                // Withdraws the unanswered request by marking it Processed, so the listener's
                // readData skips it later. A withdrawal that finds the request already Processed
                // came too late: the listener has claimed it, and the status is read again.
                if (!writeProcessed(false))
                {
                    status = readProcessed();
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Open and access errors all report Request, the same as an unanswered request.
                return memoryMappedFileStatus.Request;
            }
            catch (IOException)
            {
                return memoryMappedFileStatus.Request;
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                return memoryMappedFileStatus.Request;
            }
            catch (ArgumentException)
            {
                return memoryMappedFileStatus.Request;
            }
            finally
            {
                // The finally also runs on the early Processed returns. Resetting the wake-up
                // events keeps a still-set manual-reset event from waking the listener again.
                if (waitHandleCallback != null)
                {
                    waitHandleCallback.Reset();
                    waitHandleCallback.Dispose();
                }

                if (waitHandles != null)
                {
                    for (int i = 0; i < waitHandles.Count; i++)
                    {
                        var wh = waitHandles[i];
                        wh.Reset();
                        wh.Dispose();
                    }
                }
            }

            // After a successful withdrawal this is the status read before it: Wait from a busy
            // listener, or Request when no one answered. After a failed withdrawal it is the
            // re-read value.
            return status;
        }

        /// <summary>
        /// Wake up waiting application listeners
        /// </summary>
        /// <param name="suffix">Event sufix for Any/All instances</param>
        /// <returns>EventWaitHandle</returns>
        private EventWaitHandle? wakeUp(string suffix)
        {
            try
            {
                TaltatiaTcpShared.Info("RemoteLink: wakeUp {0}", suffix);
                // A named event exists only while some process holds a handle to it. Having to
                // create it here therefore means no listener is waiting, and the new handle is
                // dropped.
                EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, memoryWakeUpHandleName + suffix, out var createdNew);
                if (createdNew)
                {
                    waitHandle.Dispose();
                    TaltatiaTcpShared.Info("RemoteLink: wakeUp not exists");
                    return null;
                }
                TaltatiaTcpShared.Info("RemoteLink: wakeUp Set");
                // The event is manual-reset, so it stays set until the caller's finally resets it.
                waitHandle.Set();
                return waitHandle;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
            catch (IOException)
            {
                return null;
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Write data to MemoryMappedFile
        /// </summary>
        /// <param name="data">data</param>
        /// <returns>true on sucess</returns>
        private bool writeData(string data)
        {
            TaltatiaTcpShared.Info("RemoteLink: writeData data {0}", data);
            if (prepareWriteMMF())
            {
                bool waitDone = memoryMappedFileMutex!.WaitOne(maxWriteDataTimeMS);
                TaltatiaTcpShared.Info("RemoteLink: writeData waitDone {0}", waitDone);

                if (waitDone)
                {
                    try
                    {
                        // The shared block holds the format version in byte 0, the status in byte
                        // 1, and the UTF-8 length in bytes 2 and 3, with the data starting at byte
                        // 4. The whole 64 KB is written, so bytes left over from a longer earlier
                        // request become zero.
                        byte[] xferBuff = new byte[memoryMappedFileSize];

                        xferBuff[0] = memoryMappedFileVersion;
                        xferBuff[1] = (byte)memoryMappedFileStatus.Request;

                        int pos = 4;
                        // If the UTF-8 form does not fit after offset 4, GetBytes throws
                        // ArgumentException, which is caught below and returns false.
                        var byteCount = Encoding.UTF8.GetBytes(data, 0, data.Length, xferBuff, pos);

                        // back array size to buffer ("canal" to 255)
                        xferBuff[2] = (byte)(byteCount % 255);
                        // For 600 bytes, byte 2 = 600 % 255 = 90 and byte 3 = 600 / 255 = 2;
                        // readData rebuilds 90 + 255 * 2 = 600.
                        xferBuff[3] = (byte)(byteCount / 255);

                        // Write buffer to MappedViewAccessor at position 0.
                        memoryMappedFileWriter!.WriteArray(0, xferBuff, 0, xferBuff.Length);
                        TaltatiaTcpShared.Info("RemoteLink: writeData write done");

                        return true;
                    }
                    catch (ArgumentException)
                    {
                        return false;
                    }
                    catch (NotSupportedException)
                    {
                        return false;
                    }
                    catch (ObjectDisposedException)
                    {
                        return false;
                    }
                    finally
                    {
                        // The mutex is released on every path out of the try, including the return
                        // true.
                        memoryMappedFileMutex.ReleaseMutex();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Read processed status from MemoryMappedFile
        /// </summary>
        /// <returns>data</returns>
        private memoryMappedFileStatus readProcessed()
        {
            TaltatiaTcpShared.Info("RemoteLink: readProcessed");
            if (prepareReadMMF(true))
            {
                // get exclusive access to the memory mapped file
                bool waitDone = memoryMappedFileMutex!.WaitOne(maxReadDataTimeMS);
                TaltatiaTcpShared.Info("RemoteLink: readProcessed waitDone {0}", waitDone);

                if (waitDone)
                {
                    try
                    {
                        // The version byte is read but not checked here, unlike in readData, and
                        // byte 1 is cast to the status without a range check.
                        _ = memoryMappedFileReader!.ReadByte(0);
                        memoryMappedFileStatus status = (memoryMappedFileStatus)memoryMappedFileReader!.ReadByte(1);
                        TaltatiaTcpShared.Info("RemoteLink: readProcessed status {0} ", status);
                        return status;
                    }
                    catch (ArgumentException)
                    {
                        return memoryMappedFileStatus.Request;
                    }
                    catch (NotSupportedException)
                    {
                        return memoryMappedFileStatus.Request;
                    }
                    catch (ObjectDisposedException)
                    {
                        return memoryMappedFileStatus.Request;
                    }
                    finally
                    {
                        memoryMappedFileMutex.ReleaseMutex();
                    }
                }
            }
            return memoryMappedFileStatus.Request;
        }

        /// <summary>
        /// Wait for signals from TryProcess
        /// </summary>
        /// <param name="readyCallback">Callcack function when can process signals</param>
        /// <param name="actionCallback">Callback action with data from buffer</param>
        public void WaitForSignals(Func<bool> readyCallback, Action<string> actionCallback)
        {
            TaltatiaTcpShared.Info("RemoteLink: WaitForSignals KRA");
            while (!disposed)
            {
                // Blocks until the wake-up event is set. A result of -1 (setup failure, error or
                // disposal) ends the loop.
                if (waitForSignal() < 0)
                {
                    return;
                }

                var req = readData();
                // An empty read, a Processed block or a request without URL_PATH does nothing, and
                // the loop waits again.
                if (!string.IsNullOrEmpty(req))
                {
                    var dataUrlPath = ClientHelper.GetDirective(req, urlPathDirective, StringComparison.Ordinal);
                    if (!string.IsNullOrEmpty(dataUrlPath))
                    {
                        TaltatiaTcpShared.Info("RemoteLink: WaitForSignals data dataUrlPath={0}", dataUrlPath);

                        TaltatiaTcpShared.Info("RemoteLink: WaitForSignals ready?");
                        // When not ready, the request is marked Wait for the sender. The 400 ms
                        // sleep is longer than the sender's 20 + 300 ms of waiting, which gives it
                        // time to read Wait and reset the wake-up event.
                        if (!readyCallback())
                        {
                            TaltatiaTcpShared.Info("RemoteLink: WaitForSignals wait");
                            writeProcessed(true);
                            Thread.Sleep(waitAfterSignalWait);
                        }
                        else
                        {
                            TaltatiaTcpShared.Info("RemoteLink: WaitForSignals ready/my");

                            // The claim succeeds only if the sender has not already withdrawn the
                            // request by marking it Processed; a withdrawn request is dropped.
                            if (writeProcessed(false))
                            {
                                var suffix = "kra";

                                using EventWaitHandle waitForWakeUpHandle = new EventWaitHandle(false, EventResetMode.ManualReset, memoryWakeUpHandleName + suffix);
                                // Resetting the wake-up event makes the next waitForSignal block.
                                // Setting the callback lets the sender's WaitOne return at once
                                // and read Processed.
                                waitForWakeUpHandle.Reset();
                                using EventWaitHandle fireWakeUpCallback = new EventWaitHandle(false, EventResetMode.ManualReset, memoryWakeUpCallbackName);
                                fireWakeUpCallback.Set();

                                TaltatiaTcpShared.Info("RemoteLink: WaitForSignals action callback {0}", dataUrlPath);
                                // The action runs on this loop's thread, so the next signal is
                                // awaited only after it returns and the 1 s pause ends.
                                actionCallback(dataUrlPath);
                            }
                            Thread.Sleep(waitAfterSignal);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wait for wake up signal
        /// </summary>
        /// <returns>-1 on error and disposed</returns>
        private int waitForSignal()
        {
            TaltatiaTcpShared.Info("RemoteLink: waitForSignal");
            // The listener creates the mutex and block here (onlyExisting false), which is what
            // lets a sender's prepareReadMMF(true) find them.
            if (!prepareWriteMMF() || !prepareReadMMF(false))
            {
                return -1;
            }

            // reset communication
            var suffix = "kra";
            EventWaitHandle[] waitHandles = new EventWaitHandle[1];
            try
            {
                TaltatiaTcpShared.Info("RemoteLink: waitForSignal {0}", suffix);
                // Holding this handle during the wait keeps the named event in existence, so a
                // sender's wakeUp(suffix) finds it rather than creating it.
                EventWaitHandle item = new EventWaitHandle(false, EventResetMode.ManualReset, memoryWakeUpHandleName + suffix);
                waitHandles[0] = item;

                // wait for any wake up event
                TaltatiaTcpShared.Info("RemoteLink: waitForSignal wait");
                while (!disposed)
                {
                    // The wait runs in 1 s slices so that Dispose is noticed within about a
                    // second. With a single handle, the only index returned is 0.
                    int pos = WaitHandle.WaitAny(waitHandles, waitSignalIntervalMs);
                    if (pos != WaitHandle.WaitTimeout)
                    {
                        TaltatiaTcpShared.Info("RemoteLink: waitForSignal res {0}", pos);
                        return pos;
                    }
                }

                TaltatiaTcpShared.Info("RemoteLink: waitForSignal disposed");
                return -1;
            }
            catch (UnauthorizedAccessException)
            {
                return -1;
            }
            catch (IOException)
            {
                return -1;
            }
            catch (WaitHandleCannotBeOpenedException)
            {
                return -1;
            }
            catch (ArgumentException)
            {
                return -1;
            }
            finally
            {
                // The event is disposed on every exit; its slot is still null if creating it
                // threw.
                for (int i = 0; i < waitHandles.Length; i++)
                {
                    waitHandles[i]?.Dispose();
                }
            }
        }

        /// <summary>
        /// Write to MemoryMappedFile for client waiter
        /// </summary>
        /// <param name="wait">marked as a waiting status</param>
        private bool writeProcessed(bool wait)
        {
            TaltatiaTcpShared.Info("RemoteLink: writeProcessed wait={0}", wait);
            if (prepareReadMMF(true) && prepareWriteMMF())
            {
                // get exclusive access to the memory mapped file
                bool waitDone = memoryMappedFileMutex!.WaitOne(maxWriteProcessedTimeMS);
                TaltatiaTcpShared.Info("RemoteLink: writeProcessed waitDone {0}", waitDone);

                if (waitDone)
                {
                    try
                    {
                        // The status is checked under the mutex. A block already Processed is left
                        // alone and false is returned, so a claim and a withdrawal of the same
                        // request cannot both succeed.
                        memoryMappedFileStatus status = (memoryMappedFileStatus)memoryMappedFileReader!.ReadByte(1);
                        TaltatiaTcpShared.Info("RemoteLink: writeProcessed status {0}", status);

                        if (status != memoryMappedFileStatus.Processed)
                        {
                            TaltatiaTcpShared.Info("RemoteLink: writeProcessed write wait={0}", wait);
                            // Passing true writes Wait, meaning the listener is not ready. Passing
                            // false writes Processed, either as the listener's claim or as the
                            // sender's withdrawal.
                            memoryMappedFileWriter!.Write(1, wait ? (byte)memoryMappedFileStatus.Wait : (byte)memoryMappedFileStatus.Processed);
                            return true;
                        }
                    }
                    catch (ArgumentException)
                    {
                        return false;
                    }
                    catch (NotSupportedException)
                    {
                        return false;
                    }
                    catch (ObjectDisposedException)
                    {
                        return false;
                    }
                    finally
                    {
                        memoryMappedFileMutex.ReleaseMutex();
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Read data from MemoryMappedFile
        /// </summary>
        /// <returns>data</returns>
        private string? readData()
        {
            TaltatiaTcpShared.Info("RemoteLink: readData");
            if (prepareReadMMF(true))
            {
                // get exclusive access to the memory mapped file
                bool waitDone = memoryMappedFileMutex!.WaitOne(maxReadDataTimeMS);
                TaltatiaTcpShared.Info("RemoteLink: readData waitDone {0}", waitDone);
                if (waitDone)
                {
                    try
                    {
                        int ver = memoryMappedFileReader!.ReadByte(0);
                        TaltatiaTcpShared.Info("RemoteLink: readData ver {0}", ver);
                        memoryMappedFileStatus status = (memoryMappedFileStatus)memoryMappedFileReader!.ReadByte(1);
                        TaltatiaTcpShared.Info("RemoteLink: readData status {0}", status);

                        // Only format version 1 blocks with status Request or Wait are decoded;
                        // anything else yields null.
                        if (ver == memoryMappedFileVersion && status != memoryMappedFileStatus.Processed)
                        {
                            byte[] buffer = new byte[memoryMappedFileSize];

                            int end = 0;

                            memoryMappedFileReader!.ReadArray(0, buffer, 0, buffer.Length);

                            // set array size
                            // from 0 to 255
                            end = buffer[2] + 255 * buffer[3];

                            // The length is rebuilt from bytes 2 and 3 as writeData stored it, and
                            // only that many bytes from offset 4 are decoded.
                            string s = Encoding.UTF8.GetString(buffer, 4, end);
                            TaltatiaTcpShared.Info("RemoteLink: readData data {0}", s);

                            return s;
                        }
                    }
                    catch (ArgumentException)
                    {
                        return null;
                    }
                    catch (NotSupportedException)
                    {
                        return null;
                    }
                    catch (ObjectDisposedException)
                    {
                        return null;
                    }
                    finally
                    {
                        memoryMappedFileMutex.ReleaseMutex();
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Dispose link signal
        /// </summary>
        public void Dispose()
        {
            TaltatiaTcpShared.Info("RemoteLink: dispose");
            // The flag stops WaitForSignals and waitForSignal; a wait in progress sees it at its
            // next 1 s timeout.
            disposed = true;

            memoryMappedFileMutex?.Dispose();
            memoryMappedFile?.Dispose();
            memoryMappedFileReader?.Dispose();
            memoryMappedFileWriter?.Dispose();
        }
    }
}
