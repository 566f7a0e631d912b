# Builds the module, its native stand-ins (stubs/ -> libnative.so) and the tests, and runs the tests
# under Mono. `make example WAV=file.wav` runs the example on a WAVE file.
CONFIG ?= Release
PACKAGES = $(shell dotnet nuget locals global-packages --list | sed 's/^[^:]*: *//')
XUNIT = $(PACKAGES)/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe

.PHONY: build test example

build:
	dotnet build tests/Tests.csproj -c $(CONFIG) -nologo -v q
	dotnet build example/Example.csproj -c $(CONFIG) -nologo -v q

test: build
	mono $(XUNIT) tests/bin/$(CONFIG)/net48/Tests.dll -noshadow

example: build
	mono example/bin/$(CONFIG)/net48/Example.exe $(WAV)
