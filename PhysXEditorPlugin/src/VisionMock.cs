/*
 * Calls Module1.aog on construction and Module1.aof when Dispose() is called.
 */
using System;
class VisionMock : IDisposable {
 public  VisionMock ()
 {
  Module1.aog();
 }
 void Release ()
 {
  Module1.aof();
 }
 protected virtual void Dispose (bool disposing)
 {
  if (disposing)  Release ();
 }
 public void Dispose ()
 {
  Dispose (true);
  // Tells the runtime not to finalize this object once it has been disposed.
  GC.SuppressFinalize (this);
 }
}
