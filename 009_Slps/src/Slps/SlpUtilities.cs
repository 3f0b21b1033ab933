/*
 * Declares callback signatures for activation: one reports interim status text, the other a final
 * status with a success flag.
 */
using System;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Cryptography;

namespace Slps
{
  [Obfuscation( Exclude = false )]
  public delegate void ActivationStatusDelegate( String status );

  [Obfuscation( Exclude = false )]
  public delegate void ActivationCompleteDelegate( String status, bool isSuccessful );
}
