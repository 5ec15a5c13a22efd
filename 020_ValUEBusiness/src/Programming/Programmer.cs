/*
 * Runs a list of programming operations for one chip, one at a time, on a background task, and
 * reports progress and completion through the event aggregator and the ITask progress callback.
 * ExecuteAsync takes a guard so that only one run is active at a time. The run pauses discovery
 * for the chip's port and executes each operation with a shared cancellation token; the first
 * failure stops it and becomes the completion error. IsSupported and IsEnabled decide from chip
 * type, family, protocol and firmware versions whether programming may start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Privito.Abstractions;
using Privito.Common;
using Privito.Common.Threading;
using Privito.Discovering;
using Privito.Helpers;
using ValUE.Common.Logging;
using Privito.Communication;
using Privito.Common.PubSubEvents;

namespace ValUE.Business.Programming {
    public class Programmer : ITask {

        private readonly ThreadSafeGuard _guard = new ThreadSafeGuard();

        private CancellationTokenSource _cts;

        private int _operationsTotal;
        private int _operationsCompleted;
        private int _totalProgress;

        public Programmer(Chip chip) {
            Chip = chip;
        }

        public Chip Chip { get; }

        public ProgrammingOperation CurrentOperation { get; private set; }

        /// <summary>
        /// Unknown chips and the VN8825B00 type are not supported; IsEnabled builds on this check.
        /// </summary>
        public bool IsSupported {
            get {
                if (Chip.IsUnknown) {
                    return false;
                }
                if (Chip.Type.In(Privito.Abstractions.ChipType.VN8825B00)) {
                    return false;
                }
                return true;
            }
        }

        public bool IsEnabled {
            get {
                if (!IsSupported) {
                    return false;
                }
                if (Chip.Family.IsHdbt() && Chip.IsWaitForHost) {
                    return false;
                }
                if (Chip.IsMixedHif1NoVcp()) {
                    return false;
                }
                if (Chip.Family.IsHdbtGen3() && Chip.Protocol == Privito.Communication.ProtocolType.HIF3_USB) {
                    return false;
                }
                if (Chip.IsVa7031A0APhyApp()) {
                    return false;
                }
                if (Chip.IsVa7044NotInSwProtocol()) {
                    return false;
                }


                // VA1 chips on a network with a local chip have firmware minimums. A local chip on
                // a VCP-capable protocol needs at least 31.2.0. A remote chip is disabled when the
                // local chip is VA2 below 7.0.3 or VA3P below 3.3.5.
                var local = Chip.Unit.Network?.GetLocalChip();
                if (local != null && Chip.Family == ChipFamily.VA1) {
                    if (Chip.IsLocal && Chip.Protocol.SupportsVcp() && Chip.Firmware.Version < FirmwareVersion.FW_31_2_0) {
                        return false;
                    }
                    if (Chip.IsRemote) {
                        if (local.Firmware.Family == ChipFamily.VA2 && local.Firmware.Version < FirmwareVersion.FW_7_0_3) {
                            return false;
                        }
                        if (local.Firmware.Family == ChipFamily.VA3P && local.Firmware.Version < FirmwareVersion.FW_3_3_5) {
                            return false;
                        }
                    }
                }

                return true;
            }
        }

        public bool IsRunning => _guard.IsLocked;

        public void ExecuteAsync(IEnumerable<ProgrammingOperation> operations) {

            // A second call while a run is active returns without doing anything.
            if (!_guard.TryLock()) return;

            _cts = new CancellationTokenSource();

            // The task returns the caught exception, or null on success, so the continuation can
            // read task.Result without it throwing.
            Task
                .Run(() => {
                    this.PublishStarted();
                    try {
                        Discovery.Pause(Chip.PortName);
                        Execute(operations, _cts.Token);
                    } catch (ProgrammingOperationFailedException ex) {
                        Logs.Get(Chip.PortName).Error(ex.Operation.FailedMessage, ex.InnerException);
                        return ex;
                    } catch (Exception ex) {
                        Logs.Get(Chip.PortName).Error("Programmer failed.", ex);
                        return ex;
                    }
                    return null;
                })
                .ContinueWith(task => {
                    // The guard is released before completion is published, so completion handlers
                    // already see IsRunning as false.
                    _guard.Unlock();
                    // After a failure CurrentOperation is still the operation that threw, so the
                    // completion event names it.
                    OnProgrammingCompleted(task.Result, CurrentOperation);
                });
        }

        public void Cancel() {
            if (!IsRunning) return;
            _cts.Cancel();
        }

        private void Execute(IEnumerable<ProgrammingOperation> operations, CancellationToken cancellationToken) {

            // The operations sequence is enumerated several times, so it must yield the same items
            // each time. An empty list throws here and is logged as a general programmer failure.
            if (!operations.Any()) throw new InvalidOperationException("Operations list is empty.");

            CurrentOperation = null;
            // Null entries are skipped and not counted, so they take no share of the total
            // progress.
            _operationsTotal = operations.Count(c => c != null);
            _operationsCompleted = 0;

            // The chip flag is set only if the list contains a FastBurnOperation; it is cleared
            // again on failure and after the loop.
            var isFastBurnRunning = operations.Any(cmd => cmd is FastBurnOperation);
            Chip.IsFastBurnRunning = isFastBurnRunning;

            foreach (var operation in operations) {

                if (operation == null) continue;

                // Add previous op
                operation.PreviousOperation = CurrentOperation;

                // Assign command
                CurrentOperation = operation;
                var progress = new Progress(OnProgrammingProgressChanged);
                Logs.Get(Chip.PortName).Info(operation.StartedMessage);

                // Execute command
                try {
                    operation.Execute(progress, cancellationToken);
                } catch (Exception ex) {
                    Chip.IsFastBurnRunning = false;
                    // Wrapping the error keeps the failing operation, so ExecuteAsync can log its
                    // FailedMessage.
                    throw new ProgrammingOperationFailedException(operation, ex);
                }

                Logs.Get(Chip.PortName).Info(operation.CompletedMessage);
                _operationsCompleted++;
            }
            Chip.IsFastBurnRunning = false;
        }

        private int GetTotalProgress(int progress) {
            // Each operation owns an equal share of 100. With 4 operations, 1 completed and the
            // current one at 50, this gives 25 + 12.5 = 37.5, which Convert.ToInt32 rounds to the
            // even 38.
            return Convert.ToInt32((100.0 / _operationsTotal * _operationsCompleted) + ((100.0 / _operationsTotal) / 100.0 * progress));
        }

        private void OnProgrammingProgressChanged(int progress, string step = null) {
            _totalProgress = GetTotalProgress(progress);
            var ev = new ChipProgrammingProgressChangedEvent(Chip) {
                OperationName = CurrentOperation.NameGerund,
                OperationProgress = progress,
                TotalProgress = _totalProgress,
                Image = (CurrentOperation as ImageOperation)?.Image
            };
            ((ITask)this).OnProgressChanged?.Invoke(this);
            EventAggregator.Publish(ev);
        }

        private void OnProgrammingCompleted(Exception error, ProgrammingOperation operation) {
            EventAggregator.Publish(new ChipProgrammingCompletedEvent(Chip, error, operation));
            ((ITask)this).OnProgressChanged?.Invoke(this);
            this.PublishFinished();
        }

        #region ITask Members

        object ITask.Owner => Chip;

        string ITask.Name => "Programmer";

        bool ITask.IsService => false;

        bool ITask.IsEnabled => IsEnabled;

        bool ITask.IsRunning => IsRunning;

        byte? ITask.Progress => (byte)_totalProgress;

        string ITask.ProgressDetails => null;

        Action<ITask> ITask.OnProgressChanged { get; set; }

        void ITask.Stop()
            => Cancel();

        #endregion

    }
}
